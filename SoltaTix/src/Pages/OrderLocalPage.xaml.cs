/*
 * Shows locally stored orders in a grid, ten per page, read from DAL.OrderManage. Loading the page
 * resets to page 1 and binds, and the pager calls Bind for other pages. Selecting a row opens a
 * modal detail dialog, and the radio buttons switch to the other order pages held by the main
 * window.
 */
using DAL.Model;
using SoltaTix.Dialog;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


namespace SoltaTix.Pages
{
    /// <summary>
    /// OrderLocalPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderLocalPage : Page
    {
        ObservableCollection<OrderList> itemSource = new ObservableCollection<OrderList>();
        /// <summary>
        /// Indexed by orderStatus minus 1, so statuses 1 to 4 map to these brushes; status 2 gets
        /// the blue brush and the others share the tan brush.
        /// </summary>
        private static readonly SolidColorBrush[] statusColor = new SolidColorBrush[] { new SolidColorBrush(Color.FromRgb(223, 189, 143)), new SolidColorBrush(Color.FromRgb(109, 157, 190)), new SolidColorBrush(Color.FromRgb(223, 189, 143)), new SolidColorBrush(Color.FromRgb(223, 189, 143)) };
        int pageIndex;


        public OrderLocalPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OrderLocalPage_Loaded);
            this.Items.ItemsSource = itemSource;
        }
        void OrderLocalPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.rbUnLine.IsChecked = true;
            pageIndex = 1;
            Bind();
        }


        /// <summary>
        /// Runs synchronously on the UI thread and replaces the grid contents with the current
        /// page.
        /// </summary>
        public void Bind()
        {
            this.itemSource.Clear();

            int total;
            var orders = DAL.OrderManage.OrderList(pageIndex, 10, out total);

            for (int i = 0; i < orders.Length; i++)
            {
                var order = orders[i];
                // Alternates rows: even indexes are white and odd ones are transparent.
                order.background = (i % 2 == 0) ? Brushes.White : Brushes.Transparent;
                order.payStatusColor = statusColor[order.orderStatus - 1];
                this.itemSource.Add(order);
            }

            // The pager total is only set from the page-1 query, so later pages keep that count.
            if (pageIndex == 1)
                this.pager.DataTotal = total;


        }

        private void pager_OnChangPageIndex(object sender, Controls.PagerEventArgs e)
        {
            this.pageIndex = e.PageIndex;
            this.Bind();
        }

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sel = ((DataGrid)sender).SelectedItem;
            if (sel != null)
            {
                Guid orderId = ((OrderList)((DataGrid)sender).SelectedItem).orderId;
                OrderDetail detail = DAL.OrderManage.GetOrderDetail(orderId);
                OrderInfoDialog dialog = new OrderInfoDialog(detail, this);
                dialog.ShowDialog();
                // Resetting the selection lets the same row be clicked again; the resulting null
                // selection is skipped by the check above.
                this.Items.SelectedIndex = -1;
            }
        }

        private void rbLine_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderSearchPage);
        }

        private void rbOrder_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderManagerPage);
        }
    }
}
