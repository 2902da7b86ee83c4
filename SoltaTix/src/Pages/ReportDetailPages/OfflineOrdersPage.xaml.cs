/*
 * Lists offline orders from a report result in a grid, ten per page. The first Bind call caches
 * the array and shows page one, and pager page changes refill the grid from that cache.
 */
using DAL.Model;
using SoltaTix.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportDetailPages
{
    public partial class OfflineOrdersPage : Page, IReportDetailPage
    {
        private OfflineOrdersResult[] datas;

         public OfflineOrdersPage()
        {
            InitializeComponent();
            dataGrid.ItemsSource = itemSource;
        }

        System.Collections.ObjectModel.ObservableCollection<object> itemSource = new System.Collections.ObjectModel.ObservableCollection<object>();

        public void Bind(AccountDataDetailListResult data)
        {
            // Only the first result with offline orders is kept, and later calls return here.
            if (datas != null)    return;

            datas = data.offlineOrders; 
            Bind(1);
        }

        void Bind(int pageIndex)
        {
            itemSource.Clear();

            foreach (var order in datas.Skip((pageIndex - 1) * 10).Take(10))
                itemSource.Add(order);

            // The total row count goes to the pager only when page one is bound.
            if (pageIndex == 1)
                this.pager.DataTotal = datas.Length;
        }

        private void pager_OnChangPageIndex(object sender, PagerEventArgs e)
        {
           Bind(e.PageIndex);
        }
    }
}
