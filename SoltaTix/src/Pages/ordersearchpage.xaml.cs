/*
 * Shows a paged list of travel itineraries (orders) that can be filtered by date range, travel
 * type, status and keyword. The filters live in private fields, and the radio lists are bound to
 * the XAML. Each filter handler updates those fields, sets the page back to 1 and calls Bind. Bind
 * requests nine rows per page from App.admin and fills the bound collection in a callback. Picking
 * a row opens a detail page, and two radio buttons switch to other order pages held by the main
 * window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using DAL;
using DAL.Model;

namespace SoltaTix.Pages
{
    /// <summary>
    /// OrderSearchPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderSearchPage : Page
    {
        /// <summary>
        /// Indexed by an itinerary's status code (0 to 3), matching the values of the non-"all"
        /// entries in ocStatus.
        /// </summary>
        private static readonly string[] statusNames = { "待出行", "待评价", "已完成", "已取消" };
        /// <summary>
        /// Also indexed by status code; the last two statuses share the same grey brush.
        /// </summary>
        private static readonly SolidColorBrush[] statusColors = {
            new SolidColorBrush(Color.FromRgb(9, 147, 254)),
            new SolidColorBrush(Color.FromRgb(254, 170, 37)),
            new SolidColorBrush(Color.FromRgb(102, 102, 102)),
            new SolidColorBrush(Color.FromRgb(102, 102, 102))
        };
        /// <summary>
        /// The date pickers and the backing fields both start at today, so the first Bind (run from
        /// Loaded) searches today's orders.
        /// </summary>
        public OrderSearchPage()
        {
            InitializeComponent();
            dpStartDate.SelectedDate = _startDate = DateTime.Now.Date;
            dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
            radioTravelType.ItemsSource = ocTravelType;
            radioStatus.ItemsSource = ocStatus;
            Items.ItemsSource = itemSource;
            this.Loaded += OrderSearchPage_Loaded;
        }

        /// <summary>
        /// Puts the filters back to their defaults (today, first type, first status, no keyword,
        /// page 1) without reloading; the list is only fetched again when Bind runs.
        /// </summary>
        public void Init()
        {
            dpStartDate.SelectedDate = _startDate = DateTime.Now.Date;
            dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
            rbToday.IsChecked = true;
            ocTravelType[0].isChecked = true;
            ocStatus[0].isChecked = true;
            _keyword = tbKeyword.Text = "";
            _pageIndex = 1;
        }

        /// <summary>
        /// Checks rbLine before binding, so this page's own radio button shows as selected.
        /// </summary>
        private void OrderSearchPage_Loaded(object sender, RoutedEventArgs e)
        {
            rbLine.IsChecked = true;
            Bind();
        }

        /// <summary>
        /// The "value" of each entry is passed to the server as the travel-type filter; 0 on the
        /// first entry is the "all" choice.
        /// </summary>
        ObservableCollection<Radio> ocTravelType = new ObservableCollection<Radio> {
            new Radio() { name = "全部", value = 0, isChecked = true },
            new Radio() { name = "预约", value = 1, isChecked = false },
            new Radio() { name = "活动", value = 2, isChecked = false },
            new Radio() { name = "公开课", value = 3, isChecked =false }, 
            new Radio() { name = "体系课程", value = 16, isChecked =false }, 
            new Radio() { name = "认购预约", value = 5, isChecked =false }, 
            new Radio() { name = "认养预约", value = 6, isChecked =false }, 
            new Radio() { name = "旅行", value = 8, isChecked =false }, 
            new Radio() { name = "夏令营", value = 9, isChecked =false }, 
            new Radio() { name = "骑行券", value = 10, isChecked =false }, 
            new Radio() { name = "核销码", value = 1001, isChecked =false }
        };

        /// <summary>
        /// The first entry's -1 is the "all" status; the other values are the same codes used to
        /// index statusNames and statusColors.
        /// </summary>
        ObservableCollection<Radio> ocStatus = new ObservableCollection<Radio> {
            new Radio() { name = "全部", value = -1, isChecked =true }, 
            new Radio() { name = "待出行", value = 0, isChecked =false }, 
            new Radio() { name = "待评价", value = 1, isChecked =false }, 
            new Radio() { name = "已完成", value = 2, isChecked =false }, 
            new Radio() { name = "已取消", value = 3, isChecked =false }
        };

        /// <summary>
        /// A bindable radio item; isChecked raises PropertyChanged so the bound list redraws when
        /// code changes the selection.
        /// </summary>
        class Radio : NotifyProperty
        {
            public string name { get; set; }
            bool _isChecked;
            public bool isChecked
            {
                get { return _isChecked; }
                set
                {
                    _isChecked = value;
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("isChecked"));
                }
            }
            public int value { get; set; }
        }

        /// <summary>
        /// Bound to Items; Bind clears it and then refills it with one page of results.
        /// </summary>
        ObservableCollection<TravelItineraryResult> itemSource = new ObservableCollection<TravelItineraryResult>();

        /// <summary>
        /// SingleOrDefault assumes exactly one entry is checked. If several are checked it throws,
        /// and if none is, it returns null.
        /// </summary>
        int TravelType
        {
            get
            {
                return ocTravelType.SingleOrDefault(p => p.isChecked).value;
            }
        }

        int Status
        {
            get
            {
                return ocStatus.SingleOrDefault(p => p.isChecked).value;
            }
        }

        DateTime _startDate;
        DateTime StartDate
        {
            get
            {
                return _startDate;
            }
        }

        DateTime _endDate;
        DateTime EndDate
        {
            get
            {
                return _endDate;
            }
        }

        string _keyword;
        string Keyword
        {
            get
            {
                return _keyword;
            }
        }

        int _pageIndex = 1;
        int PageIndex
        {
            get
            {
                return _pageIndex;
            }
        }

        /// <summary>
        /// Shared by the filter radio lists; the new selection is read through TravelType and
        /// Status, so Bind only needs the page reset.
        /// </summary>
        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            _pageIndex = 1;
            Bind();
        }

        private void btnKeywordSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _pageIndex = 1;
            _keyword = tbKeyword.Text;
            // A non-empty keyword widens the search to the whole current year, e.g. a search made
            // in year Y covers 1 Jan Y to 31 Dec Y. It also clears the quick-date buttons and sets
            // type and status back to "all". An empty keyword leaves the other filters as they
            // are.
            if (!string.IsNullOrEmpty(_keyword))
            {
                dpStartDate.SelectedDate = _startDate = new DateTime(DateTime.Today.Year, 1, 1);
                dpEndDate.SelectedDate = _endDate = _startDate.AddYears(1).AddDays(-1);
                rbToday.IsChecked = rbYesterday.IsChecked = rbLast7.IsChecked = false;
                ocTravelType[0].isChecked = true;
                ocStatus[0].isChecked = true;
            }
            Bind();
        }

        private void Bind()
        {
            // The old rows are cleared before the request, so the list stays empty while the
            // loading overlay is shown.
            itemSource.Clear();
            App.mainWindow.LoadingShow("加载中..");
            // Page size is fixed at 9. The first callback handles the result, and the second hands
            // control to App.Unlogin.
            App.admin.GetTravelItinerariesAsync(StartDate, EndDate, Status, TravelType, Keyword, PageIndex, 9, (itineraries) =>
            {
                App.mainWindow.LoadingHide();
                // The list is filled only when a result arrives with a positive status; otherwise
                // it stays empty after the loading overlay hides.
                if (itineraries != null && itineraries.status > 0)
                {
                    for (int i = 0; i < itineraries.datas.Length; i++)
                    {
                        TravelItineraryResult result = itineraries.datas[i];
                        // The display fields are derived here: colour and status text come from
                        // the status code, and the type text comes from the travelType number cast
                        // to the TravelType enum.
                        result.background = statusColors[result.status];
                        result.travelTypeName = EnumUtil.GetDescription((DAL.Model.TravelType)result.travelType, true);
                        result.statusName = statusNames[result.status];
                        result.dateName = result.date.ToString("yyyy.MM.dd");
                        result.createTimeName = result.createTime.HasValue ? result.createTime.Value.ToString("yyyy/MM/dd HH:mm:ss") : "";
                        itemSource.Add(result);
                    }
                    // The total is only refreshed on page 1, so moving between pages leaves the
                    // pager's count unchanged.
                    if (PageIndex == 1) pager.DataTotal = itineraries.totalCount;
                }
            }, () => App.Unlogin());
        }

        private void btnDateSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The range comes from the pickers, so the quick-date buttons are unchecked because
            // they no longer describe it.
            _startDate = dpStartDate.SelectedDate.Value;
            _endDate = dpEndDate.SelectedDate.Value;
            rbToday.IsChecked = rbYesterday.IsChecked = rbLast7.IsChecked = false;
            _pageIndex = 1;
            Bind();
        }

        private void rbToday_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so it is compared with true.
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
                // This range covers eight calendar days: for example, on the 10th it runs from the
                // 3rd to the 10th.
                dpStartDate.SelectedDate = _startDate = DateTime.Now.Date.AddDays(-7);
                dpEndDate.SelectedDate = _endDate = DateTime.Now.Date;
                _pageIndex = 1;
                Bind();
            }
        }

        /// <summary>
        /// Only the page changes here; all filters stay the same.
        /// </summary>
        private void pager_OnChangPageIndex(object sender, Controls.PagerEventArgs e)
        {
            _pageIndex = e.PageIndex;
            Bind();
        }

        private void tbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter does the same as clicking search; the handler ignores its arguments, so nulls
            // are passed.
            if (e.Key == Key.Return) btnKeywordSearch_MouseDown(null, null);
        }

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object selectedItem = ((Selector)sender).SelectedItem;
            if (selectedItem != null)
            {
                TravelItineraryResult itinerary = (TravelItineraryResult)selectedItem;
                var travelId = itinerary.id;

                // Itineraries of type Classes open the course booking detail page, and every other
                // type opens the general detail page. Both pages receive this page as well.
                switch (itinerary.travelType)
                {
                    case (int)DAL.Model.TravelType.Classes://体系课程
                        TravelVIPCourseBookDetailPage detailPage = new TravelVIPCourseBookDetailPage(travelId, this);
                        App.mainWindow.navigate(detailPage);
                        break;
                    default:
                        TravelDetailPage tdPage = new TravelDetailPage(travelId, this);
                        App.mainWindow.navigate(tdPage);
                        break;
                }
                // Clearing the selection lets the same row open again later. The SelectionChanged
                // this causes brings a null item, which the check above ignores.
                Items.SelectedIndex = -1;
            }
        }

        private void rbUnLine_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderLocalPage);
        }

        private void rbOrder_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderManagerPage);
        }
    }
}
