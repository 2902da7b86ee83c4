/*
 * Home dashboard. On load it starts two async fetches, one for summary counts and one for today's
 * coach schedule, each showing the loading overlay. It then fetches notices synchronously. Results
 * are bound to named view elements. Notices become a scrolling ticker whose animation is sized
 * from the text width, and the notice button opens them in a dialog. The other buttons switch the
 * main window to the withdrawal or order page, open the admin web page, or create a month view or
 * coach daily page that holds this page as the one to go back to.
 */
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using SoltaTix.Dialog;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace SoltaTix.Pages
{
    /// <summary>
    /// homePage.xaml 的交互逻辑
    /// </summary>
    public partial class HomePage : Page, INotifyPropertyChanged
    {
        private void myPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public HomePage()
        {
            InitializeComponent();
            this.Loaded += HomePage_Loaded;
        }

        /// <summary>
        /// The two async methods return at their first await, so GetNotices then blocks the UI
        /// thread until its request completes.
        /// </summary>
        private void HomePage_Loaded(object sender, RoutedEventArgs e)
        {
            GetMainPageInfo();
            GetTodayCoachSchedule();
            GetNotices();
        }

        /// <summary>
        /// Read by btnNotice_Click; stays null until a fetch with a positive status.
        /// </summary>
        private DAL.Model.KnightNotices[] notices;
        private void GetNotices()
        {
            try
            {
                var result = DAL.KnightRequest.GetData<DAL.Model.CallMulDataResult<KnightNotices>>("GetKnightNotices",null);
                // A non-positive status leaves the button visibility unchanged.
                if (result.status > 0)
                {
                    notices = result.datas;
                    if (notices != null && notices.Length > 0)
                    {
                        // Each notice becomes 【date】text, with the first five characters of the
                        // date dropped, so "yyyy-MM-dd" shows as "MM-dd"; notices are joined by
                        // two spaces. A date shorter than five characters throws, and the
                        // exception is caught and logged below.
                        setNotice(string.Join("  ", notices.Select(p => string.Format("【{0}】{1}", p.date.Substring(5, p.date.Length - 5), p.notice))));
                        btnNotice.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnNotice.Visibility = Visibility.Collapsed;
                    }
                }
            }
            catch (Exception ex)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "GetNotices异常");
            }
        }

        /// <summary>
        /// 获取主页信息
        /// </summary>
        private async void GetMainPageInfo()
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");

                #region api
                var result = await App.admin.GetMainDetails();
                App.mainWindow.LoadingHide();

                if (result.status > 0)
                {
                    // Counts are written to named text blocks as strings; courseCounts feeds a
                    // list control directly.
                    this.courseCounts.ItemsSource = result.data.courseCounts;
                    this.totalCourseCount.Text = result.data.totalCourseCount.ToString();
                    this.totalStudentCount.Text = result.data.totalStudentCount.ToString();
                    this.canUseCourseCount.Text = result.data.canUseCourseCount.ToString();
                    this.currentTimeRange.Text = result.data.currentTimeRange;
                    this.currentStudentCount.Text = result.data.currentStudentCount.ToString();
                } 
                #endregion
            }
            catch (Exception ex)
            {
                App.mainWindow.LoadingHide();
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "GetHorseInfo异常");
            }
        }

        /// <summary>
        /// Copies every schedule field from the server result and adds headImage, which raises
        /// PropertyChanged so a bound row image appears once loading finishes.
        /// </summary>
        class TodayCoachScheduleInfo : TodayCoachScheduleResult, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected void onPropertyChanged(PropertyChangedEventArgs args)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, args);
                }
            }
            private BitmapImage _headImage;
            public BitmapImage headImage
            {
                get
                {
                    return _headImage;
                }
                set
                {
                    _headImage = value;
                    onPropertyChanged(new PropertyChangedEventArgs("headImage"));
                }
            }

            public TodayCoachScheduleInfo(TodayCoachScheduleResult item)
            {
                this.accountid = item.accountid;
                this.nickname = item.nickname;
                this.appointmentPrice = item.appointmentPrice;
                this.grade = item.grade;
                this.todayCourseCount = item.todayCourseCount;
                this.bookItems = item.bookItems;
                this.unFinishedCourseCount = item.unFinishedCourseCount;
                this.finishedCourseCount = item.finishedCourseCount;
                this.canceledCourseCount = item.canceledCourseCount;
                this.cancellationCourseCount = item.cancellationCourseCount;
                this.headurl = item.headurl;
                // Only a non-empty URL starts an image load; the callback assigns headImage.
                if (this.headurl != null && !string.IsNullOrEmpty(this.headurl))
                {
                    CachedImage.LoadImage(this.headurl, res =>
                    {
                        headImage = res;
                    });
                }
            }
        }

        /// <summary>
        /// 获取当前教员排课详情
        /// </summary>
        private async void GetTodayCoachSchedule()
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");
                var result = await App.admin.TodayCoachSchedule();
                App.mainWindow.LoadingHide();
                if (result.status > 0)
                {
                    // ToArray creates each wrapper, and so starts each image load, exactly once; a
                    // deferred Select would build new wrappers on every enumeration.
                    this.coachList.ItemsSource = result.datas.Select(c => new TodayCoachScheduleInfo(c)).ToArray();
                }
            }
            catch (Exception ex)
            {
                App.mainWindow.LoadingHide();
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "GetHorseInfo异常");
            }
        }

        private void btnBalance_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.checkPage("提现");
        }

        private void btnOrder_Click(object sender, RoutedEventArgs e)
        {
            // Uses the order page already held in NavigateBox1 and calls Init on it before
            // switching; if that entry is not an OrderSearchPage, the as cast yields null and Init
            // throws.
            var page = App.mainWindow.NavigateBox1["订单"] as OrderSearchPage;
            page.Init();
            App.mainWindow.checkPage("订单");
        }

        private void btnNotice_Click(object sender, RoutedEventArgs e)
        {
            if (notices != null && notices.Length > 0)
            {
                var dialog = new AnnonucementDialog(notices);
                dialog.ShowDialog();
            }
        }

        /// <summary>
        /// 通过消息文本长度设置滚动文本的具体设置
        /// </summary>
        /// <param name="text">显示的文本</param>
        private void setNotice(string text)
        {
            this.tbNotice.Text = text;
            // UpdateLayout forces a measure so that ActualWidth reflects the new text before the
            // animation bounds are computed.
            this.tbNotice.UpdateLayout();
            this.danimation.From = 360;
            // The text scrolls from x = 360 until its full width has left the left edge.
            this.danimation.To = -this.tbNotice.ActualWidth;
            // Allows 15 seconds per 360 px of text width, rounded to whole seconds; 720 px gives
            // 30 s.
            this.danimation.Duration = new Duration(new TimeSpan(0, 0, Convert.ToInt32((this.tbNotice.ActualWidth / 360) * 15)));
        }

        private void btnHorse_Click(object sender, RoutedEventArgs e)
        {
            // Appends the page path to the "host" app setting and hands the URL to Process.Start.
            string url = ConfigurationManager.AppSettings["host"] + "admin/index.aspx";
            Process.Start(url);
        }


        private void coach_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void monthCourseNavigate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new page is built on each click and given this page for its back button; it loads
            // its own data on Loaded.
            CourseMonthViewPage page = new CourseMonthViewPage(this);            
            App.mainWindow.navigate(page);
        }

        private void dailyCoachNavigate_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // A new daily page is built on each click and given this page as the one to go back
            // to.
            CoachDailyViewPage page = new CoachDailyViewPage(this);
            App.mainWindow.navigate(page);
        }
    }
}
