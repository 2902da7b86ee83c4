/*
 * Lists the commission-charge rows of a report result in a grid, ten per page. The first Bind call
 * caches the rows and shows page one, and each pager page change rebinds the grid from that cached
 * array.
 */
using DAL.Model;
using SoltaTix.Controls;
using System.Linq;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportDetailPages
{
    public partial class CommissionChargesPage : Page, IReportDetailPage
    {
        private CommissionChargesResult[] datas;

         public CommissionChargesPage()
        {
            InitializeComponent();
            dataGrid.ItemsSource = itemSource;
        }

        System.Collections.ObjectModel.ObservableCollection<object> itemSource = new System.Collections.ObjectModel.ObservableCollection<object>();

        public void Bind(AccountDataDetailListResult data)
        {
            // The rows are cached the first time, so a new result passed in later is not shown.
            if (datas != null)   return;

            datas = data.commissionCharges; 
            Bind(1);
        }

        void Bind(int pageIndex)
        {
            itemSource.Clear();

            // The slice is ten rows starting at (pageIndex - 1) * 10, so page 2 shows rows 11 to
            // 20.
            foreach (var order in datas.Skip((pageIndex - 1) * 10).Take(10))
                itemSource.Add(order);

            if (pageIndex == 1)
                this.pager.DataTotal = datas.Length;
        }

        private void pager_OnChangPageIndex(object sender, PagerEventArgs e)
        {
           Bind(e.PageIndex);
        }
    }
}
