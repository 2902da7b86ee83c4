/*
 * Lists consumption orders from a report result in a grid, ten per page, and opens an order's
 * detail page when a row is picked. Bind caches the rows once and shows page one, and pager events
 * show other pages. Selecting a row navigates the main window to the detail page, passing along
 * the page given to the constructor.
 */
using DAL.Model;
using SoltaTix.Controls;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportDetailPages
{
    /// <summary>
    /// ConsumeOrders.xaml 交互逻辑
    /// </summary>
    public partial class ConsumeOrdersPage : Page, IReportDetailPage
    {
        /// <summary>
        /// This page is handed to each OrderDetailPage that gets opened from this grid.
        /// </summary>
        private Page parent;
        public ConsumeOrdersPage(Page parent)
        {
            InitializeComponent();

            this.parent = parent;
            dataGrid.ItemsSource = itemSource;

        }

        ConsumeOrderResult[] datas;

        System.Collections.ObjectModel.ObservableCollection<object> itemSource = new System.Collections.ObjectModel.ObservableCollection<object>();

        public void Bind(AccountDataDetailListResult data)
        {
            if (datas != null)    return;

            datas = data.consumeOrders; 
            Bind(1);
        }

        void Bind(int pageIndex)
        {
            itemSource.Clear();

            // Clearing first keeps only the rows of the requested page, e.g. rows 11 to 20 for
            // page 2.
            foreach (var order in datas.Skip((pageIndex - 1) * 10).Take(10))
                itemSource.Add(order);

            if (pageIndex == 1)
                this.pager.DataTotal = datas.Length;
        }

        private void pager_OnChangPageIndex(object sender, PagerEventArgs e)
        {
           Bind(e.PageIndex);
        }

        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The cast yields null for a cleared selection, and the check below skips that case.
            var item = (sender as DataGrid).SelectedItem as ConsumeOrderResult;
            if (item != null)
            {
                int orderid = item.orderid;
                OrderDetailPage orderDetail = new OrderDetailPage(orderid, parent);
                App.mainWindow.navigate(orderDetail);
                // Clearing the selection lets the same row be picked again later. The
                // SelectionChanged event this raises has a null item and does nothing.
                dataGrid.SelectedIndex = -1;
            }
        }
    }
}
