/*
 * Shows the work plan entries for one chosen day, grouped by time of day, and lets the user change
 * the day, export that day's plan as a Word file, and add or edit entries. Setting the date picker
 * to today on load fires the date-changed handler, which stores selectDate and calls loadData. The
 * export reads selectDate the same way. A confirmed edit dialog reloads the same day.
 * MarginTopConvert turns a number into a Thickness whose top edge is that number.
 */
using DAL.Model;
using SoltaTix.Dialog;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Pages
{
    /// <summary>
    /// Interaction logic for WorkPlanPage.xaml
    /// </summary>
    public partial class WorkPlanPage : Page
    {
        /// <summary>
        /// Holds default(DateTime) until the picker first sets it; the date-changed handler
        /// compares against it to skip redundant reloads.
        /// </summary>
        DateTime selectDate;


        public WorkPlanPage()
        {
            InitializeComponent();
            this.Loaded += WorkPlanPage_Loaded;
        }

        private void WorkPlanPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Setting the picker fires dpStartDate_SelectedDateChanged, and that handler does the
            // loading. If the page loads again while today is already selected, the handler's
            // guard skips the reload.
            dpDate.SelectedDate = DateTime.Today;
        }

        async void loadData()
        {
            tbDate.Text = selectDate.ToString("M月d日");
            tbWeek.Text = selectDate.ToString("dddd");

            App.mainWindow.LoadingShow("加载中");
            try
            {
                var result = await App.admin.GetWorkPlan(selectDate);
                if (result.datas.Length == 0)
                {
                    tbEmpty.Text = selectDate.ToString("M月d日dddd无工作计划");
                    panelEmpty.Visibility = Visibility.Visible;
                }
                else
                    panelEmpty.Visibility = Visibility.Collapsed;

                tbLength.Text = string.Format("{0}项工作", result.datas.Length);

                // Entries are sorted by time and then grouped by hour and minute packed into one
                // int, so seconds are ignored. Example: entries at 09:05 and 14:30 give keys 905
                // and 1430, shown as "9:05" and "14:30". Groups keep the sorted order. Within a
                // group, n numbers the entries, so the first gets height 10 and the rest 0. The
                // mark is visible only for type 0, and empty coach, horse or remark fields show
                // "-".
                var bindingData = from p in (from p in result.datas orderby p.appointTime select new { key = int.Parse(p.appointTime.ToString("HHmm")), data = p })
                                  group p by p.key into ps
                                  select new { time = string.Format("{0}:{1:00}", ps.Key / 100, ps.Key % 100), items = ps.Select((d, n) => new 
                                                                                                                       { 
                                                                                                                           dataContext = d.data,
                                                                                                                           title = d.data.title,
                                                                                                                           userName = d.data.userName,
                                                                                                                           mobile = d.data.mobile,
                                                                                                                           coach = String.IsNullOrEmpty(d.data.coach) ? "-" : d.data.coach,
                                                                                                                           horse = String.IsNullOrEmpty(d.data.horse) ? "-" : d.data.horse,
                                                                                                                           remark = String.IsNullOrEmpty(d.data.remark) ? "-" : d.data.remark,
                                                                                                                           mark = d.data.type == 0 ? Visibility.Visible : Visibility.Collapsed,
                                                                                                                           height = n == 0 ? 10 : 0
                                                                                                                       })
                                                                                                                       };
                // The query is lazy, so it is evaluated when the ItemsControl enumerates it; it
                // works only on the in-memory result.
                itemsControl.ItemsSource = bindingData;
            }
            catch(Exception ex)
            {
                // The list is emptied so no earlier day's entries are shown under the new date.
                itemsControl.ItemsSource = null;
                tbLength.Text = "";
                // With no result, the empty-day panel is hidden as well, leaving only the error
                // message.
                panelEmpty.Visibility = Visibility.Collapsed;
                MessageBox.Show(ex.Message, "加载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Runs on both success and failure, so the overlay shown above is always hidden.
                App.mainWindow.LoadingHide();
            }
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.mainWindow.checkPage("首页");
        }

        private void dpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips a cleared picker, and guards against reloading when the date is set to the
            // value already shown.
            if (dpDate.SelectedDate == null || selectDate == dpDate.SelectedDate) return;

            selectDate = dpDate.SelectedDate.Value;
            loadData();
        }

        private async void exportReportBtn_Click(object sender, RoutedEventArgs e)
        {
            // Copied before the await because the picker can change selectDate while the download
            // is pending; the file name then still matches the date that was requested.
            DateTime date = selectDate;
            System.IO.Stream file;
            try
            {
                App.mainWindow.LoadingShow("下载中");
                file = await App.admin.WorkPlanWord(date);

                System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
                dialog.FileName = string.Format("{0}工作计划", date.ToString("yyyy年MM月dd日"));
                dialog.Filter = "Word文档|*.docx";
                dialog.RestoreDirectory = true;
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Bytes are copied one at a time until ReadByte throws EndOfStreamException,
                    // which the empty catch treats as the normal end. Disposing the reader also
                    // disposes the downloaded stream; the else branch disposes it when the save is
                    // cancelled.
                    using (System.IO.BinaryReader reader = new System.IO.BinaryReader(file))
                    using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(dialog.OpenFile()))
                    {
                        try
                        {
                            while (true)
                            {
                                byte b = reader.ReadByte();
                                writer.Write(b);
                            }
                        }catch(System.IO.EndOfStreamException)
                        {  }
                    }
                    MessageBox.Show("导出成功！");
                }
                else
                    file.Dispose();
            }
            catch(Exception ex)
            {
                // Covers failures of the download, the save dialog and the write alike.
                MessageBox.Show(ex.Message, "下载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                App.mainWindow.LoadingHide();
            }
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the entry click below, the dialog gets null here instead of an entry's data.
            EditWorkPlanDialog dialog = new EditWorkPlanDialog(null);
            if (dialog.ShowDialog() == true)
                loadData();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The DataContext is the anonymous item built in loadData. dynamic is needed because
            // that type cannot be named, and its dataContext member holds the original result
            // entry.
            dynamic item = (sender as FrameworkElement).DataContext;
            EditWorkPlanDialog dialog = new EditWorkPlanDialog(item.dataContext);
            if (dialog.ShowDialog() == true)
                loadData();
        }
    }

    public class MarginTopConvert : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the top edge varies. For example, 10 gives Thickness(15, 10, 0, 10) and 0 gives
            // Thickness(15, 0, 0, 10).
            return new Thickness(15, System.Convert.ToDouble(value), 0, 10);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The converter works one way only.
            throw new NotSupportedException();
        }
    }
}
