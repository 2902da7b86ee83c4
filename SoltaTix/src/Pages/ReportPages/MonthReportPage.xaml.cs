/*
 * Shows one month's account report. The date starts at the first day of the current month. Each
 * Loaded event calls loadData, which requests the "month" report, builds a confirmed and refunded
 * count list, limits three grids to the page height minus 86, and binds the data. Errors appear in
 * a message box, and the overlay is hidden in every case.
 */
using DAL.Model;
using System;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportPages
{
    public partial class MonthReportPage : Page, PageDateInterface
    {
        public MonthReportPage()
        {
            InitializeComponent();

            var now = DateTime.Now;
            // The time is left at midnight on day 1. For example, any moment in March gives March
            // 1 00:00.
            this.date = new DateTime(now.Year,now.Month,1);
            this.Loaded += MonthReportPage_Loaded;
        }

        private void MonthReportPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            loadData();
        }

        public DateTime date { get; set; }
        /// <summary>
        /// A fixed 1 marks month mode for PageDateInterface, where the day page returns 0.
        /// </summary>
        public int mode { get { return 1; } }
        public async void loadData()
        {
            App.mainWindow.LoadingShow("加载中");
            try
            {
                // An exception from this request goes straight to the catch. In that case the
                // DataContext and grid heights stay as they were.
                var datas = await App.admin.AccountInfo("month", this.date);

                datas.data.ordercounts = new OrderCountInfo[]
                {
                    new OrderCountInfo(){name="确认订单",count=datas.data.complatedOrderCount },
                    new OrderCountInfo(){name="退款订单",count=datas.data.refundOrderCount },
                };

                this.grid1.MaxHeight = this.ActualHeight - 86;
                this.grid2.MaxHeight = this.ActualHeight - 86;
                this.grid3.MaxHeight = this.ActualHeight - 86;

                this.DataContext = datas.data;

            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(ex.Message);
            }
            finally
            {
                // Runs on success and on failure, so the overlay shown at the start never stays
                // up.
                App.mainWindow.LoadingHide();
            }

        }
    }
}
