/*
 * Shows one day's account report. The date starts at today's midnight, and every Loaded event
 * calls loadData. loadData fetches the "day" report for the date, adds a two-entry order-count
 * list, caps three grids to the page height, and binds the result. Failures show a message box,
 * and the loading overlay is always hidden.
 */
using DAL.Model;
using System;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportPages
{
    public partial class DayReportPage : Page, PageDateInterface
    {
        public DateTime date { get; set; }
        /// <summary>
        /// A fixed 0 identifies day mode through PageDateInterface, where MonthReportPage returns
        /// 1.
        /// </summary>
        public int mode { get { return 0; } }
        public DayReportPage()
        {
            InitializeComponent();
            date = DateTime.Now.Date;
            this.Loaded += DayReportPage_Loaded;
        }

        private void DayReportPage_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            loadData();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Any error is caught here instead of
        /// reaching them.
        /// </summary>
        public async void loadData()
        {
            App.mainWindow.LoadingShow("加载中");
            try
            {
                var datas = await App.admin.AccountInfo("day", this.date);

                // Builds the two rows, confirmed and refunded, from the counts the response
                // already carries.
                datas.data.ordercounts = new OrderCountInfo[]
                {
                    new OrderCountInfo(){name="确认订单",count=datas.data.complatedOrderCount },
                    new OrderCountInfo(){name="退款订单",count=datas.data.refundOrderCount },
                };

                // Reads the measured page height, so it only makes sense after layout, as it runs
                // from Loaded. A 686-pixel page caps each grid at 600.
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
               App.mainWindow.LoadingHide();
            }

        }
    }
}
