/*
 * Shows a month of course counts as a calendar grid. When the page loads, and each time the
 * previous or next month button is released, loadDatas fetches per-day counts through
 * MonthCourseSchedule. It then builds one cell per day from currentDate up to the same day a month
 * later, and pads the front with earlier days back to a Sunday. The cells and the weekday headings
 * are bound to the view. The back button returns the main window to the HomePage given to the
 * constructor.
 */
using DAL.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace SoltaTix.Pages
{
    /// <summary>
    /// Interaction logic for CourseMonthViewPage.xaml
    /// </summary>
    public partial class CourseMonthViewPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; the currentDate setter uses it so bindings
        /// pick up the new date.
        /// </summary>
        private void myPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private HomePage parent;
        private ObservableCollection<CalendarDayInfo> calendarDays;

        public CourseMonthViewPage(HomePage parent)
        {
            InitializeComponent();
            this.parent = parent;
            // Loading waits for Loaded so that DayWidth reads the ActualWidth of a page that has
            // been laid out; Loaded can fire again when the page re-enters the visual tree,
            // reloading each time.
            this.Loaded += CourseMonthViewPage_Loaded;
        }

        /// <summary>
        /// Seven columns less 10 px of spacing each, so a 770 px page gives 100 px. The view lays
        /// the cells and headings out in seven equal columns of the width left after margin and
        /// scroll bar, so this value does not size them.
        /// </summary>
        public double DayWidth { get { return this.ActualWidth / 7.0 - 10; } }

        /// <summary>
        /// Starts at today with its day of month, not the 1st; AddMonths clamps, so 31 March minus
        /// one month gives 28 or 29 February, and the next month then gives the 28th or 29th of
        /// March.
        /// </summary>
        private DateTime _currentDate = DateTime.Today;
        public DateTime currentDate
        {
            get { return _currentDate; }
            set { _currentDate = value; myPropertyChanged("currentDate"); }
        }

        private void CourseMonthViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            loadDatas();
        }

        /// <summary>
        /// Runs as async void from the button handlers, so two quick clicks can start two loads;
        /// whichever finishes last sets ItemsSource.
        /// </summary>
        private async void loadDatas()
        {
            var mcsResult = await MonthCourseSchedule();
            // A failed fetch returns null and leaves the previously shown calendar in place.
            if (mcsResult == null)
            {
                return;
            }

            // The range excludes its end, so 15 March gives 15 March to 14 April, 31 cells.
            var date = this.currentDate;
            var end = date.AddMonths(1);
            this.calendarDays = new ObservableCollection<CalendarDayInfo>();
            for (; date < end; date = date.AddDays(1))
            {
                // Matches by exact DateTime equality; a day with no entry gets zero counts, and
                // two entries for one date make SingleOrDefault throw.
                var dayInfo = mcsResult.SingleOrDefault(c => c.date == date);
                this.calendarDays.Add(new CalendarDayInfo()
                {
                    day = date,
                    Width = this.DayWidth,
                    unFinishedCourseCount = dayInfo?.unFinishedCourseCount ?? 0,
                    finishedCourseCount = dayInfo?.finishedCourseCount ?? 0,
                    canceledCourseCount = dayInfo?.canceledCourseCount ?? 0,
                    cancellationCourseCount = dayInfo?.cancellationCourseCount ?? 0
                });
            }

            // Prepends cells with no counts, marked isLastMonth, until the first cell is a Sunday,
            // so the columns line up under the Sunday-first headings. A start on Wednesday adds
            // three cells; a start on Sunday adds none. The end of the range is not padded.
            while (this.calendarDays[0].day.DayOfWeek != DayOfWeek.Sunday)
            {
                var firstDay = this.calendarDays[0];
                this.calendarDays.Insert(0, new CalendarDayInfo { day = firstDay.day.AddDays(-1), Width = this.DayWidth, isLastMonth = true });
            }
            this.calendar.ItemsSource = calendarDays;

            List<CalendarHeadInfo> heads = new List<CalendarHeadInfo>(){
                new CalendarHeadInfo{ Text="星期日", Background="#0993FE", Foreground = "#FFFFFF", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期一", Background="#FFFFFF", Foreground = "#333333", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期二", Background="#FFFFFF", Foreground = "#333333", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期三", Background="#FFFFFF", Foreground = "#333333", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期四", Background="#FFFFFF", Foreground = "#333333", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期五", Background="#FFFFFF", Foreground = "#333333", Width = this.DayWidth },
                new CalendarHeadInfo{ Text="星期六", Background="#0993FE", Foreground = "#FFFFFF", Width = this.DayWidth },
            };
            calendarHead.ItemsSource = heads;
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.mainWindow.navigate(parent);
        }

        private void btnPrevMonth_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.currentDate = this.currentDate.AddMonths(-1);
            loadDatas();
        }

        private void btnNextMonth_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.currentDate = this.currentDate.AddMonths(1);
            loadDatas();
        }

        /// <summary>
        /// Returns datas only for a positive status; a non-positive status or an exception gives
        /// null, and the exception is logged. The loading overlay is hidden on both paths.
        /// </summary>
        private async Task<MonthCourseScheduleResult[]> MonthCourseSchedule()
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");
                var result = await App.admin.MonthCourseSchedule(this.currentDate);
                App.mainWindow.LoadingHide();
                if (result.status > 0)
                {
                    return result.datas;
                }
            }
            catch (Exception ex)
            {
                App.mainWindow.LoadingHide();
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "MonthCourseSchedule异常");
            }
            return null;
        }
    }
}
