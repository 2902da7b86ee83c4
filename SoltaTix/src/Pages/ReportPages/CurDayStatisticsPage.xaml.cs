/*
 * Builds a bar-style chart model of nine fixed category values and exposes it for XAML binding.
 * The constructor registers a LiveCharts mapper for CustomerVm, fills Customers with sample points
 * and Labels with matching captions, and then makes the page its own DataContext. Because the
 * mapper is registered through Charting.For, it applies to every chart plotting CustomerVm, not
 * only this page. The Loaded handler is attached but has an empty body.
 */
using DAL.Model;
using DAL;

using SoltaTix.Pages.ReportDetailPages;
using LiveCharts;
using LiveCharts.Configurations;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportPages
{
    /// <summary>
    /// CurDayStatisticsPage.xaml 的交互逻辑
    /// </summary>
    public partial class CurDayStatisticsPage : Page
    {
        public CurDayStatisticsPage()
        {
            InitializeComponent();

            // Each point's X is its position in the collection and its Y is PurchasedItems. For
            // example, the third entry has index 2 and is plotted at X=2, Y=6.
            var mapper = Mappers.Xy<CustomerVm>()
              .X((value, index) => index)
              .Y(value => value.PurchasedItems);

            //lets save the mapper globally.
            Charting.For<CustomerVm>(mapper);

            // Only PurchasedItems feeds the mapper. The other properties do not affect the plotted
            // values.
            Customers = new ChartValues<CustomerVm>
            {
                new CustomerVm {Name = "会籍", LastName = "Hale", Phone = 123456789, PurchasedItems = 108},
                new CustomerVm {Name = "课程", LastName = "Revees", Phone = 98765432, PurchasedItems = 3},
                new CustomerVm {Name = "团队", LastName = "Rios", Phone = 758294026, PurchasedItems = 6},
                new CustomerVm {Name = "渠道", LastName = "Howell", Phone = 309382739, PurchasedItems = 3},
                new CustomerVm {Name = "马匹", LastName = "Roy", Phone = 682902826, PurchasedItems = 2}
                ,new CustomerVm {Name = "单向产品", LastName = "Revees", Phone = 98765432, PurchasedItems = 3},
                new CustomerVm {Name = "周边产品", LastName = "Rios", Phone = 758294026, PurchasedItems = 6},
                new CustomerVm {Name = "马主服务", LastName = "Howell", Phone = 309382739, PurchasedItems = 3},
                new CustomerVm {Name = "杂项", LastName = "Roy", Phone = 682902826, PurchasedItems = 2}
            };

            // The captions follow the same order as Customers, so caption i labels point i.
            // Changing one list means changing the other in step.
            Labels = new[]
                        {
                            "会籍",
                            "课程",
                            "团队",
                            "渠道",
                            "马匹",
                            "单向产品",
                            "周边产品",
                            "马主服务",
                            "杂项",
                        };
            // The DataContext is set after both properties are filled, so bindings see the full
            // data.
            this.DataContext = this;
            this.Loaded += CurDayStatisticsPage_Loaded;
        }

        private void CurDayStatisticsPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        public ChartValues<CustomerVm> Customers { get; set; }
        public string[] Labels { get; set; }

    }

    

    /// <summary>
    /// Point type for the chart. Its plotted value is PurchasedItems, read through the mapper
    /// above.
    /// </summary>
    public class CustomerVm
    {
        public string Name { get; set; }
        public string LastName { get; set; }
        public int Phone { get; set; }
        public double PurchasedItems { get; set; }
    }

}
