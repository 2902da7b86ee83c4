/*
 * Hosts three date-driven reports (day, month and KPI), each a Page that navigatePage reads as a
 * PageDateInterface with date, mode and loadData. A radio button picks a report by its text, shows
 * either the day or the month picker along with the export button, and then navigatePage puts the
 * page in the frame and writes the page's date into the visible picker. The setText flag blocks
 * that programmatic write from echoing back as a user change. Picking a date pushes it into the
 * current page and reloads it. Export fetches a spreadsheet stream for the current date and mode
 * and copies it to a file the user chooses.
 */
using SoltaTix.Pages.ReportPages;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages
{
    /// <summary>
    /// StatisticsReportPage.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticsReportPage : Page
    {
        /// <summary>
        /// 页面菜单列表
        /// </summary>
        private Dictionary<string, Tuple<Page, string>> navigateList = new Dictionary<string, Tuple<Page, string>>();
        /// <summary>
        /// 当前选中菜单
        /// </summary>
        private string pageName = "KPI报表";
        /// <summary>
        /// 是否设置文本
        /// </summary>
        private bool setText = false;

        public StatisticsReportPage()
        {
            InitializeComponent();
            // The pages are created once and kept, so each keeps its own date across switches.
            bindNavigatePages();

            this.Loaded += StatisticsReportPage_Loaded;
        }


        #region 页面加载
        private void StatisticsReportPage_Loaded(object sender, RoutedEventArgs e)
        {
            // The first page shown is the default pageName; the picker shown depends on whichever
            // control is visible on load.
            navigatePage(pageName);
        }
        #endregion

        #region 顶部按钮
        /// <summary>
        /// 菜单选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rbtn = sender as RadioButton;
            // The Content text must equal one of the navigateList keys, or navigatePage throws.
            if (rbtn.Content == null) return;
            pageName = rbtn.Content.ToString();
            // Day report: day picker plus export. KPI: month picker, no export. Any other report
            // (the month one): month picker plus export.
            if (pageName == "日营业报表")
            {
                dayCheckControl.Visibility = Visibility.Visible;
                monthCheckControl.Visibility = Visibility.Collapsed;
                exportReportBtn.Visibility = Visibility.Visible;
            }
            else if(pageName == "KPI报表")
            {
                dayCheckControl.Visibility = Visibility.Collapsed;
                monthCheckControl.Visibility = Visibility.Visible;
                exportReportBtn.Visibility = Visibility.Collapsed;
            }
            else
            {
                dayCheckControl.Visibility = Visibility.Collapsed;
                monthCheckControl.Visibility = Visibility.Visible;
                exportReportBtn.Visibility = Visibility.Visible;
            }

            // Visibility is set before navigating because navigatePage picks the picker to update
            // from it.
            navigatePage(pageName);
        }


        /// <summary>
        /// 初始化菜单和Page
        /// </summary>
        private void bindNavigatePages()
        {
            //导航序列
            navigateList.Add("日营业报表", new Tuple<Page,string> ( new DayReportPage(),"DayReport"));
            // The day page has mode 0 and the month page mode 1. The export file name is built
            // from this value.
            navigateList.Add("月营业报表", new Tuple<Page,string>(new MonthReportPage() ,"MonthReport"));
            navigateList.Add("KPI报表", new Tuple<Page, string>(new KPIReportPage(), "KPIReport"));
        }


        /// <summary>
        /// 页面导航
        /// </summary>
        /// <param name="pageName"></param>
        private void navigatePage(string pageName)
        {
            // Every registered page must implement PageDateInterface, since its date is read
            // below.
            PageDateInterface nextPage = navigateList[pageName].Item1 as PageDateInterface;
            FrameBox.Content = nextPage;
            // Raised while Text is set, so the SelectedDateChanged handler returns early instead
            // of writing the date back and reloading the page.
            setText = true;
            // The month format drops the day, matching what the month picker shows.
            if (monthCheckControl.Visibility == Visibility.Visible)
            {
                monthDatePicker.Text = nextPage.date.ToString("yyyy年MM月");
            }
            else
            {
                dayDatePicker.Text = nextPage.date.ToString("yyyy年MM月dd日");
            }
            setText = false;


        }
        #endregion

        #region 时间控件
        /// <summary>
        /// 时间选择修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (setText) return;
            DatePicker datePicker = sender as DatePicker;
            PageDateInterface page = FrameBox.Content as PageDateInterface;
            // An unchanged date skips a redundant reload.
            if (datePicker.SelectedDate == null || page.date == datePicker.SelectedDate) return;

            page.date = datePicker.SelectedDate.Value;
            page.loadData();
        }
        #endregion


        #region 导出按钮
        /// <summary>
        /// 导出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void exportReportBtn_Click(object sender, RoutedEventArgs e)
        {
            // The date and mode of the current page decide both the request and the file name.
            PageDateInterface curPage = FrameBox.Content as PageDateInterface;

            try
            {
                // The finally block hides this overlay on success, cancel and error alike.
                App.mainWindow.LoadingShow("下载中");

                // The download finishes before the save dialog opens; if the request fails, it
                // goes straight to the error message.
                var stream = await App.admin.AccountExcel(curPage.date, curPage.mode);
            
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                // Mode 0 gives a day-formatted name; any other mode gives a year-month one.
                sfd.FileName = string.Format("马场营收{0}统计表", curPage.mode == 0 ? curPage.date.ToString("yyyy年MM月dd日") : curPage.date.ToString("yyyy年MM月"));
                sfd.Filter = "Excel表格|*.xlsx";
                sfd.RestoreDirectory = true;
                // On cancel the downloaded stream is disposed without being written.
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    using (
                         BinaryReader reader = new BinaryReader(stream))
                    {
                        using (
                            BinaryWriter writer = new BinaryWriter(sfd.OpenFile()))
                        {
                            byte inchar;
                            try
                            {
                                // Copies byte by byte until ReadByte throws EndOfStreamException,
                                // which the empty catch turns into the end of the loop.
                                for (; ; )
                                {
                                    inchar = reader.ReadByte();
                                    writer.Write(inchar);
                                }
                            }
                            catch (EndOfStreamException)
                            { }
                        }
                    }
                    // Shown only after both usings close, so the file is flushed and closed first.
                    System.Windows.MessageBox.Show("导出成功！");
                }
                else
                    stream.Dispose();
            }
            catch (Exception exce)
            {
                // Any failure, in the download or in writing the file, ends here with its message.
                System.Windows.MessageBox.Show(exce.Message, "下载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                App.mainWindow.LoadingHide();
            }
        }
        #endregion
    }
}
