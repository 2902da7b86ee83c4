using SoltaTix.Dialog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportPages
{
    /// <summary>
    /// KPIReportPage.xaml 的交互逻辑
    /// </summary>
    public partial class KPIReportPage : Page, PageDateInterface
    {
        public KPIReportPage()
        {
            InitializeComponent();

            var now = DateTime.Now;
            // The KPI is kept per month, so the date is the first day of the month, as on the month page.
            this.date = new DateTime(now.Year, now.Month, 1);
            this.Loaded += KPIReportPage_Loaded;
        }

        private void KPIReportPage_Loaded(object sender, RoutedEventArgs e)
        {
            loadData();
        }

        public DateTime date { get; set; }
        /// <summary>
        /// A month report, like the month page; the report page shows the month picker for it.
        /// </summary>
        public int mode { get { return 1; } }

        public async void loadData()
        {
            App.mainWindow.LoadingShow("加载中");
            try
            {
                var datas = await App.admin.GetMonthKPI(this.date);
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
        /// 设置目标: the dialog saves the new target itself; the page reloads when it was saved.
        /// </summary>
        private void btnSetKPI_Click(object sender, RoutedEventArgs e)
        {
            KPISetterDialog dialog = new KPISetterDialog();
            if (dialog.ShowDialog() == true)
                loadData();
        }
    }
}
