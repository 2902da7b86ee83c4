/*
 * A WPF page that searches course bookings by date range, booking status, keyword and page number,
 * and shows the results in a grid. The filters live in private fields; each handler updates the
 * fields it owns, copies date changes into the date pickers, usually sets the page back to 1, and
 * calls Bind. Bind passes the current field values to the admin service and refills the shared
 * item collection. Init resets the filters but does not reload; loading happens on the Loaded
 * event or on the next user action.
 */
using DAL.Model;
using SoltaTix.Dialog;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace SoltaTix.Pages
{
    public partial class CourseBookSearchPage
    {
        /// <summary>
        /// A status choice shown as a radio button. It raises change notification so that radio
        /// buttons update when code sets isChecked, as Init and the keyword search do.
        /// </summary>
        class Radio : NotifyProperty
        {
            public string name { get; set; }
            private bool _isChecked;
            public bool isChecked
            {
                get
                {
                    return _isChecked;
                }
                set
                {
                    _isChecked = value;
                    onPropertyChanged(new PropertyChangedEventArgs("isChecked"));
                }
            }
            public int value { get; set; }
        }
        /// <summary>
        /// The value of each entry is the status code sent to the service. Value 1 starts checked,
        /// and Init checks it again.
        /// </summary>
        private ObservableCollection<Radio> ocStatus = new ObservableCollection<Radio>() { 
            new Radio(){ name="全部", value = 0, isChecked = false },
            new Radio(){ name="待使用", value = 1, isChecked = true },
            new Radio(){ name="已使用", value = 2, isChecked = false },
            new Radio(){ name="已退款", value = 3, isChecked = false },
            new Radio(){ name="已作废", value = 4, isChecked = false },
        };

        /// <summary>
        /// Returns the value of the checked entry. Reading it needs exactly one checked entry:
        /// SingleOrDefault throws when several match, and reading value fails when none does.
        /// </summary>
        private int Status
        {
            get
            {
                return ocStatus.SingleOrDefault(p => p.isChecked).value;
            }
        }

        private DateTime? _startDate;
        private DateTime? StartDate
        {
            get
            {
                return _startDate;
            }
        }
        private DateTime? _endDate;
        private DateTime? EndDate
        {
            get { return _endDate; }
        }
        private string _keyword;
        private string Keyword
        {
            get { return _keyword; }
        }
        private int _pageIndex = 1;
        private int PageIndex
        {
            get { return _pageIndex; }
        }
        private static readonly string[] statusNames = { "未支付", "待出行", "待评价", "已退款", "已取消" };
        private static readonly SolidColorBrush[] statusColors = { 
                new SolidColorBrush(Color.FromRgb(0x09,0x93,0xFE)), 
                new SolidColorBrush(Color.FromRgb(0xFE,0xAA,0x25)), 
                new SolidColorBrush(Color.FromRgb(0x66,0x66,0x66)), 
                new SolidColorBrush(Color.FromRgb(0x66,0x66,0x66)),
                new SolidColorBrush(Color.FromRgb(0x66,0x66,0x66)) 
        };
        /// <summary>
        /// Field initializers run before this body, so itemSource already exists when it is
        /// assigned to the grid. Loaded calls Bind, so the list reloads each time the page is
        /// loaded.
        /// </summary>
        public CourseBookSearchPage()
        {
            InitializeComponent();
            dpStartDate.SelectedDate = _startDate = DateTime.Now.Date;
            dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
            radioStatus.ItemsSource = ocStatus;
            Items.ItemsSource = itemSource;
            Loaded += CourseBookSearchPage_Loaded;
        }
        /// <summary>
        /// Puts the filters back to their starting state: today only, status value 1, no keyword,
        /// page 1. It leaves the grid unchanged until the next Bind.
        /// </summary>
        public void Init()
        {
            dpStartDate.SelectedDate = _startDate = DateTime.Now.Date;
            dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
            rbToday.IsChecked = true;
            foreach (var radio in ocStatus) radio.isChecked = radio.value == 1;
            tbKeyword.Text = _keyword = "";
            _pageIndex = 1;
        }
        void CourseBookSearchPage_Loaded(object sender, RoutedEventArgs e)
        {
            Bind();
        }
        void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            _pageIndex = 1;
            Bind();
        }

        void btnKeywordSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _pageIndex = 1;
            _keyword = tbKeyword.Text;
            // A non-empty keyword clears both dates and the date shortcuts and checks the first
            // status entry (value 0). The search then covers all dates. An empty keyword keeps the
            // current filters.
            if (!string.IsNullOrEmpty(_keyword))
            {
                dpStartDate.SelectedDate = _startDate = _endDate = dpEndDate.SelectedDate = null;
                rbToday.IsChecked = rbYesterday.IsChecked = rbLast7.IsChecked = false;
                ocStatus[0].isChecked = true;
            }
            Bind();
        }
        private readonly ObservableCollection<CourseBookItemResult> itemSource = new ObservableCollection<CourseBookItemResult>();
        /// <summary>
        /// Clears the grid before the await, so the grid stays empty while the request runs. Each
        /// result row gets a brush chosen by its status code. For example, status 1 gets the second
        /// brush. Codes outside 0–4 would fall outside the array.
        /// </summary>
        private async void Bind()
        {
            itemSource.Clear();
            App.mainWindow.LoadingShow("加载中..");
            CallMulDataResult<CourseBookItemResult> result = await App.admin.GetCourseBookListAsync(StartDate, EndDate, Status, Keyword, PageIndex, App.Unlogin);
            if (result != null)
            {
                App.mainWindow.LoadingHide();
                if (result != null && result.status > 0)
                {
                    for (int i = 0; i < result.datas.Length; ++i)
                    {
                        CourseBookItemResult item = result.datas[i];
                        item.background = statusColors[item.status];
                        itemSource.Add(item);
                    }
                    // Only a first-page response sets the pager total. Moving to a later page
                    // leaves the total as it was.
                    if (PageIndex == 1) pager.DataTotal = result.totalCount;
                }
            }
        }

        /// <summary>
        /// Custom dates replace the date shortcuts, so those radio buttons are cleared and do not
        /// show a range that no longer applies.
        /// </summary>
        void btnDateSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _startDate = dpStartDate.SelectedDate;
            _endDate = dpEndDate.SelectedDate;
            rbToday.IsChecked = rbYesterday.IsChecked = rbLast7.IsChecked = false;
            _pageIndex = 1;
            Bind();
        }

        private void rbToday_Click(object sender, RoutedEventArgs e)
        {
            if (rbToday.IsChecked == true)
            {
                dpStartDate.SelectedDate = _startDate = DateTime.Now.Date;
                dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
                _pageIndex = 1;
                Bind();
            }
        }

        private void rbYesterday_Click(object sender, RoutedEventArgs e)
        {
            if (rbYesterday.IsChecked == true)
            {
                dpStartDate.SelectedDate = _startDate = DateTime.Now.Date.AddDays(-1);
                dpEndDate.SelectedDate = _endDate = DateTime.Now.Date.AddDays(-1);
                _pageIndex = 1;
                Bind();
            }
        }

        private void rbLast7_Click(object sender, RoutedEventArgs e)
        {
            if (rbLast7.IsChecked == true)
            {
                // The range runs from seven days before today through today. If today is day 10,
                // the range is day 3 to day 10, which is eight calendar days.
                dpStartDate.SelectedDate = _startDate = DateTime.Now.Date.AddDays(-7);
                dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
                _pageIndex = 1;
                Bind();
            }
        }
        private void rbNextDays_Click(object sender, RoutedEventArgs e)
        {
            if (rbNextDays.IsChecked == true)
            {
                // Starts tomorrow and leaves the end date open (null), so the range has no upper
                // bound.
                dpStartDate.SelectedDate = _startDate = DateTime.Now.Date.AddDays(1);
                _endDate = dpEndDate.SelectedDate = null;
                _pageIndex = 1;
                Bind();
            }
        }
        /// <summary>
        /// The one search path that keeps the page index instead of resetting it to 1.
        /// </summary>
        private void pager_OnChangPageIndex(object sender, Controls.PagerEventArgs e)
        {
            _pageIndex = e.PageIndex;
            Bind();
        }

        private void tbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            // The null arguments are safe because the keyword handler never reads its sender or
            // event args.
            if (e.Key == Key.Return) btnKeywordSearch_MouseDown(null, null);
        }

        private void Items_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            object item = ((System.Windows.Controls.DataGrid)sender).SelectedItem;
            if (item != null)
            {
                // Clearing the selection lets the same row open the dialog again. It also raises
                // this event a second time with no selected item, and the null check above ignores
                // that call.
                Items.SelectedIndex = -1;
                CourseBookItemResult model = (CourseBookItemResult)item;
                bool? result = new CourseProcessDialog(model).ShowDialog();
                // The list reloads only when the dialog returns true.
                if (result == true)
                {
                    Bind();
                }
            }
        }

        void rbUnLine_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderLocalPage);
        }

        void rbOrder_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderManagerPage);
        }
    }
}
