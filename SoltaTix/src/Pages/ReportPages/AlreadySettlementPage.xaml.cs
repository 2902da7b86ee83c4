using System;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportPages
{
    /// <summary>
    /// AlreadySettlementPage.xaml 的交互逻辑: the settled accounts of a date range (已日结统计).
    /// </summary>
    public partial class AlreadySettlementPage : Page
    {
        public AlreadySettlementPage()
        {
            InitializeComponent();

            var now = DateTime.Now;
            // Until a range is chosen, the current month: the end date is exclusive, as in the day and month reports.
            this.startDate = new DateTime(now.Year, now.Month, 1);
            this.endDate = this.startDate.AddMonths(1);
            this.Loaded += AlreadySettlementPage_Loaded;
        }

        private void AlreadySettlementPage_Loaded(object sender, RoutedEventArgs e)
        {
            loadData();
        }

        public DateTime startDate { get; set; }
        public DateTime endDate { get; set; }

        public async void loadData()
        {
            App.mainWindow.LoadingShow("加载中");
            try
            {
                var datas = await App.admin.AccountInfo_New(this.startDate, this.endDate);
                this.DataContext = datas.data;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                App.mainWindow.LoadingHide();
            }
        }

        /// <summary>
        /// 明细: the button's Tag is the tab of the detail page to open (0 settled orders, 1 cashier orders,
        /// 2 recharge orders, 6 balance statement). Its back arrow returns to the page shown in the main window.
        /// </summary>
        private void btnDetail_Click(object sender, RoutedEventArgs e)
        {
            int index = int.Parse((sender as Button).Tag.ToString());
            Page parent = App.mainWindow.FrameBox.Content as Page;
            App.mainWindow.navigate(new StatisticsReportDetailPage(parent, this.startDate, this.endDate, index));
        }
    }
}
