/*
 * Shows the horses as tiles filtered by riding status and lets a click toggle a horse between out
 * and not out. GetHorseInfo is the single loader: it fetches the filtered list on a background
 * task and rebuilds horseList, which the ItemsControl displays. The filter radio buttons and a
 * successful toggle both call it again with the ridingStatus field. A DispatcherTimer, separately,
 * makes every out horse with a start time re-announce its elapsed minutes so the labels keep
 * counting without a reload.
 */
using DAL;
using DAL.Model;
using SoltaTix.Dialog;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace SoltaTix.Pages
{
    /// <summary>
    /// HorseManagerPage.xaml 的交互逻辑
    /// </summary>
    public partial class HorseManagerPage : Page {
        private DispatcherTimer timer = new DispatcherTimer();

        private ObservableCollection<HorseInfo> horseList = new ObservableCollection<HorseInfo>();

        public HorseManagerPage() {
            InitializeComponent();

            horseGrid.DataContext = this;
            HorseList.ItemsSource = horseList;
            Loaded += HorseManagerPage_Loaded;

            // TimeSpan(days, hours, minutes, seconds), so the elapsed-minute labels refresh every
            // 50 seconds.
            timer.Interval = new TimeSpan(0, 0, 0, 50);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Four tiles per row after 26 units of margin; e.g. ActualWidth 1026 gives width 250 and
        /// height 147.5, a 0.59 aspect ratio.
        /// </summary>
        public double HorseWidth { get { return (ActualWidth - 26) / 4.0; } }
        public double HorseHeight { get { return ((ActualWidth - 26) / 4.0 * 0.59); } }

        private void Timer_Tick(object sender, EventArgs e) {
            // Only horses shown as out with a known start time display a running count, so only
            // they need refreshing.
            foreach (var item in horseList.Where(p => p.ridingStatus == 1 && p.ridingStartTime != null)) {
                item.ridingStatusChange();
            }
        }

        private void HorseManagerPage_Loaded(object sender, RoutedEventArgs e) {
            GetHorseInfo(ridingStatus);
        }

        private async void horse_MouseDown(object sender, MouseButtonEventArgs e) {
            var item = horseList.SingleOrDefault(p => p.id == (int)((FrameworkElement)sender).Tag);
            // Toggles the status: 1 becomes 0 and anything else becomes 1, and the confirmation
            // text is chosen from that target value.
            int status = item.ridingStatus == 1 ? 0 : 1;
            if (MessageConfirmDialog.Show("骑行状态修改提示", string.Format("确定设定马匹「{0}」为「{1}」状态？", item.name, status == 0 ? "未出行" : "出行")) == true) {
                try {
                    var clientdata = await App.admin.UpdateHorseRidingStatusAsync(item.id, status);
                    if (clientdata.status > 0) {
                        MessageDialog.Show("行状态修改提示", "设置成功！");
                        // Reloads with the current filter so the tile moves out of a list whose
                        // filter it no longer matches.
                        GetHorseInfo(ridingStatus);
                    }
                } catch (KnightNotLoginException) {
                    App.Unlogin();
                    return;
                }
            }
        }

        /// <summary>
        /// Filter value sent as the "status" request parameter; GetStatusName words 1 and 2
        /// specially and treats every other value as no filter.
        /// </summary>
        private int ridingStatus = 0;

        private void RadioButton_Checked(object sender, RoutedEventArgs e) {
            ridingStatus = Convert.ToInt32(((FrameworkElement)sender).Tag);
            // Checked can fire while the XAML is still loading, before notHorsePanel is set, so no
            // request is made until the named elements exist.
            if (notHorsePanel != null)
                GetHorseInfo(ridingStatus);
        }

        private async void GetHorseInfo(int status) {
            try {
                // The empty-list message is shown first and hidden only once at least one horse
                // arrives, so a failed or empty load leaves it visible.
                notHorsePanel.Visibility = Visibility.Visible;
                tbNotHorse.Text = GetStatusName(status);
                App.mainWindow.LoadingShow("加载中..");
                // The blocking request runs on a worker thread; the await resumes on the UI
                // thread, which is why horseList can be changed afterwards.
                var clientdata = await Task.Factory.StartNew<CallMulDataResult<HorseInfoResult>>(() => {
                    return KnightRequest.GetData<CallMulDataResult<HorseInfoResult>>("GetHorsesInfo", new Dictionary<string, string>() { { "status", status.ToString() } });
                });
                App.mainWindow.LoadingHide();
                // When status is not positive the previous list stays on screen unchanged.
                if (clientdata.status > 0) {
                    horseList.Clear();
                    foreach (var item in clientdata.datas) {
                        // Size and text offsets are fixed when the tile is created; e.g. height
                        // 147.5 puts the rectangle at 125.5 and the text at 129.5.
                        horseList.Add(new HorseInfo(item) {
                            style = FindResource(item.ridingStatus == 1 && item.ridingStartTime != null ? "MyLabStyle" : "MyLabStyle2") as Style,
                            Width = HorseWidth,
                            Height = HorseHeight,
                            RectTop = HorseHeight - 22,
                            TbTop = HorseHeight - 18
                        });
                    }

                    if (horseList.Count > 0)
                        notHorsePanel.Visibility = Visibility.Hidden;
                }
            } catch (Exception ex) {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "GetHorseInfo异常");
                App.mainWindow.LoadingHide();
                MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private string GetStatusName(int status) {
            switch (status) {
                case 1:
                    return "当前没有「已出行」马匹";
                case 2:
                    return "当前没有「未出行」马匹";
                default:
                    return "当前没有马匹";
            }
        }
    }

    class HorseInfo : NotifyProperty {
        public int id { get; private set; }
        public string name { get; private set; }
        public int ridingStatus { get; private set; }
        public DateTime? ridingStartTime { get; private set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double RectTop { get; set; }
        public double TbTop { get; set; }

        public string ridingStatusValue {
            get {
                if (ridingStatus == 1 && ridingStartTime != null) {
                    // Whole minutes since the start, truncated by the uint cast, and capped at
                    // 9999 so the label stays four digits at most; e.g. 125.7 minutes shows 125.
                    var result = (uint)(DateTime.Now - ridingStartTime.Value).TotalMinutes;
                    if (result > 9999u)
                        result = 9999u;
                    return string.Format("已出行:{0}分钟", result);
                } else {
                    return "未出行";
                }
            }
        }

        public void ridingStatusChange() {
            // Raises a change for ridingStatusValue only, making bindings call its getter again
            // and recompute minutes from DateTime.Now.
            onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("ridingStatusValue"));
        }

        public System.Windows.Style style { get; set; }

        public System.Windows.Media.Imaging.BitmapImage headImage {
            get { return _headImage; }
            // Raising the change matters because the image may be set later by the download
            // callback, after the tile is already bound.
            private set { _headImage = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("headImage")); }
        }
        private System.Windows.Media.Imaging.BitmapImage _headImage;

        public HorseInfo(HorseInfoResult item) {
            id = item.id;
            name = item.horsename;
            ridingStatus = item.ridingStatus;
            ridingStartTime = item.ridingStartTime;

            if (!string.IsNullOrEmpty(item.headurl)) {
                var filename = System.IO.Path.GetFileName(item.headurl);
                var dirname = System.IO.Path.GetDirectoryName(item.headurl);
                // The thumbnail name adds an "m_" prefix to the file name inside the same
                // directory, and the local copy is looked up under a cache folder in the current
                // directory.
                var mini_filename = string.Format("{0}/m_{1}", dirname, filename);
                var local_file = System.Environment.CurrentDirectory + "/cache" + mini_filename;
                if (System.IO.File.Exists(local_file)) {
                    headImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(local_file));
                } else {
                    // On a cache miss the image is fetched asynchronously and assigned through the
                    // callback, so headImage stays null until then.
                    WebRequest.SysSourceRequest.DownloadThumbnailsAsync(mini_filename, local_file, new Action<System.Windows.Media.Imaging.BitmapImage>((img) => {
                        headImage = img;
                    }));
                }
            }
        }
    }

}
