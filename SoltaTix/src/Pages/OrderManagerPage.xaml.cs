/*
 * Lists orders on a WPF page, filtered by date range, order type, payment status and keyword, nine
 * rows per page. Each filter handler updates the shared filter state (_startDate, _endDate,
 * _keyword, _pageIndex and the isChecked flags in the two option lists), usually resets the page
 * to 1, and then calls Bind. Bind reads that state through the private properties, requests one
 * page from App.admin and refills the bound collection with display-ready OrderInfo rows.
 * Selecting a row opens its detail page, and two option buttons navigate to other order pages held
 * by the main window.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using DAL;
using DAL.Model;

namespace SoltaTix.Pages
{
    /// <summary>
    /// OrderManagerPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderManagerPage : Page
    {
        #region fields

        private DateTime _startDate;
        private DateTime _endDate;
        private string _keyword;
        /// <summary>
        /// Bound once as the list's ItemsSource in the constructor; Bind clears and refills this
        /// same instance rather than replacing it.
        /// </summary>
        private ObservableCollection<OrderInfo> itemSource = new ObservableCollection<OrderInfo>();

        /// <summary>
        /// Order type options: the first has value "-1", and the second, checked at start, combines
        /// in one comma-separated string five codes that also appear singly. OrderType passes the
        /// checked value string to the query unchanged.
        /// </summary>
        private ObservableCollection<Radio<string>> ocOrderType = new ObservableCollection<Radio<string>>()
        {
            new Radio<string>{ name = "全部", value = "-1",isChecked = false},
            new Radio<string>{ name = "行程订单", value = "1, 2, 14, 16, 17",isChecked = true},
            new Radio<string>{ name = "预约订单", value = "1",isChecked = false},
            new Radio<string>{ name = "马主马牌预约", value = "14",isChecked = false},
            new Radio<string>{ name = "活动订单", value = "2", isChecked = false},
            new Radio<string>{ name = "公开课程", value = "17", isChecked = false},
            new Radio<string>{ name = "体系课程预约", value = "16", isChecked = false},
            new Radio<string>{ name = "认购订单", value = "7",isChecked = false},
            new Radio<string>{ name = "认养订单", value = "9",isChecked = false},
            new Radio<string>{ name = "认购饲养费", value = "10",isChecked = false},
            new Radio<string>{ name = "认养饲养费", value = "12",isChecked = false},
            new Radio<string>{ name = "夏令营", value = "19",isChecked = false},
            new Radio<string>{ name = "体系课程", value = "4",isChecked = false},
            new Radio<string>{ name = "教练开课", value = "26",isChecked = false},
        };
        /// <summary>
        /// Payment status options: 0 is the "all" entry, values 1 to 4 match the cases in
        /// GetPaymentStatus, and value 2 starts checked.
        /// </summary>
        private ObservableCollection<Radio<int>> ocPaymentStatus = new ObservableCollection<Radio<int>>()
        {
            new Radio<int>{ name = "全部", value = 0,isChecked = false},
            new Radio<int>{ name = "待支付", value = 1,isChecked = false},
            new Radio<int>{ name = "已支付", value = 2,isChecked = true},
            new Radio<int>{ name = "已取消", value = 3,isChecked = false},
            new Radio<int>{ name = "已退款", value = 4,isChecked = false},
        };
        #endregion

        static readonly string[] statusNames = new string[] { "待出行", "待评价", "已完成", "已取消" };

        public OrderManagerPage()
        {
            InitializeComponent();

            // The chained assignment gives the picker and the field the same value, so the first
            // query covers today only.
            this.dpStartDate.SelectedDate = this._startDate = DateTime.Now.Date;
            this.dpEndDate.SelectedDate = this._endDate = DateTime.Now.Date;

            this.radioOrderType.ItemsSource = ocOrderType;
            this.radioPaymentStatus.ItemsSource = ocPaymentStatus;

            this.Items.ItemsSource = itemSource;

            this.Loaded += OrderManagerPage_Loaded;
        }

        /// <summary>
        /// Runs on each Loaded event, so returning to the page re-runs the query with the current
        /// filters and page.
        /// </summary>
        private void OrderManagerPage_Loaded(object sender, RoutedEventArgs e)
        {
            this.rbOrder.IsChecked = true;
            Bind();
        }

        /// <summary>
        /// Reads the value of the entry whose isChecked is set; exactly one entry in each list is
        /// expected to be checked when Bind runs.
        /// </summary>
        string OrderType { get { return ocOrderType.SingleOrDefault(p => p.isChecked).value; } }
        int PaymentStatus { get { return ocPaymentStatus.SingleOrDefault(p => p.isChecked).value; } }

        DateTime StartDate { get { return _startDate; } }

        DateTime EndDate { get { return _endDate; } }

        string Keyword { get { return _keyword; } }

        /// <summary>
        /// One-based page number sent to the query; filter changes set it back to 1 so that Bind
        /// also refreshes the pager total.
        /// </summary>
        int _pageIndex = 1;

        int PageIndex { get { return _pageIndex; } }

        #region event handler

        private void btnDateSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both pickers must hold a date; otherwise the click is ignored and the fields keep
            // their previous range.
            if (this.dpStartDate.SelectedDate == null || this.dpEndDate.SelectedDate == null) return;
            this._startDate = this.dpStartDate.SelectedDate.Value;
            this._endDate = this.dpEndDate.SelectedDate.Value;
            // Clearing the quick-range buttons shows that the range now comes from the pickers.
            this.rbToday.IsChecked = this.rbYesterday.IsChecked = this.rbLast7.IsChecked = false;
            _pageIndex = 1;
            Bind();
        }

        private void rbToday_Click(object sender, RoutedEventArgs e)
        {
            // Acts only when the click leaves the button checked.
            if (this.rbToday.IsChecked == true)
            {
                this.dpStartDate.SelectedDate = this._startDate = DateTime.Now.Date;
                this.dpEndDate.SelectedDate = this._endDate = DateTime.Now.Date;
                _pageIndex = 1;
                Bind();
            }
        }

        private void rbYesterday_Click(object sender, RoutedEventArgs e)
        {
            if (this.rbYesterday.IsChecked == true)
            {
                this.dpStartDate.SelectedDate = this._startDate = DateTime.Now.Date.AddDays(-1);
                this.dpEndDate.SelectedDate = this._endDate = DateTime.Now.Date.AddDays(-1);
                _pageIndex = 1;
                Bind();
            }
        }

        private void rbLast7_Click(object sender, RoutedEventArgs e)
        {
            if (this.rbLast7.IsChecked == true)
            {
                // The range starts seven days before today's date and ends on today's date.
                this.dpStartDate.SelectedDate = this._startDate = DateTime.Now.Date.AddDays(-7);
                this.dpEndDate.SelectedDate = this._endDate = DateTime.Now.Date;
                _pageIndex = 1;
                Bind();
            }
        }

        private async void Bind()
        {
            // Emptying the list first leaves it blank while the request is pending.
            this.itemSource.Clear();


            App.mainWindow.LoadingShow("加载中..");
            try
            {
                // Requests one page of nine rows using the current filter fields and page number.
                var result = await App.admin.GetOrderListAsync(this.StartDate, this.EndDate, this.OrderType, this.PaymentStatus, this.Keyword, this.PageIndex, 9);
                for (int i = 0; i < result.datas.Length; i++)
                {
                    var order = result.datas[i];
                    itemSource.Add(new OrderInfo
                    {
                        background = i % 2 == 0 ? Brushes.White : Brushes.Transparent,
                        id = order.id,
                        appointDate = order.appointdate.ToString("yyyy-MM-dd"),
                        orderTitle = string.IsNullOrEmpty(order.ordertitle) ? "普通活动" : order.ordertitle,
                        orderCode = order.ordercode,
                        userName = order.username,
                        mobile = order.mobile,
                        paymentId = OrderManagerPage.OrderInfo.GetOrderPayment(order.payment_id),
                        paymentStatus = OrderManagerPage.OrderInfo.GetPaymentStatus(order.payment_status),
                        stepStatusMsg = order.stepStatusMsg,
                        arriveTime = order.arrivetime,
                        raceIncome = order.raceIncome.ToString("N2") + "元",
                        payableAmount = order.payable_amount.ToString("N2") + "元",
                        cashAmount = order.cash_amount.ToString("N2") + "元"
                    });
                }
                // The total is taken only from a page-1 response; later pages keep the total
                // already set, which is why filter changes reset to page 1.
                if (PageIndex == 1)
                    this.pager.DataTotal = result.totalCount;

            }
            catch (KnightNotLoginException)
            {
                // A not-logged-in failure is handed to App.Unlogin; the finally block hides the
                // loading indicator on success and on failure.
                App.Unlogin();
            }
            finally
            {
                App.mainWindow.LoadingHide();
            }
        }
        class Radio<T> : NotifyProperty
        {
            private bool _isChecked;
            public string name { get; set; }
            public bool isChecked
            {
                get { return _isChecked; }
                // Reports a change for isChecked through onPropertyChanged on every assignment,
                // including programmatic ones such as the keyword search reset.
                set { _isChecked = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("isChecked")); }
            }
            public T value { get; set; }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            this._pageIndex = 1;
            Bind();
        }
        class OrderInfo
        {
            public int id { get; set; }
            public string appointDate { get; set; }
            public string orderTitle { get; set; }
            public string orderCode { get; set; }
            public string userName { get; set; }
            public string mobile { get; set; }
            public string paymentId { get; set; }
            public string paymentStatus { get; set; }
            public string stepStatusMsg { get; set; }
            public string arriveTime { get; set; }
            public string raceIncome { get; set; }
            public string payableAmount { get; set; }
            public string cashAmount { get; set; }
            public SolidColorBrush background { get; set; }

            /// <summary>
            /// Each branch that matches payid appends its label followed by '+', and the trailing
            /// '+' is then trimmed. For example, the Alipay id yields its label plus "+", which is
            /// trimmed to the label alone. An id matching no branch returns "-".
            /// </summary>
            public static string GetOrderPayment(int payid)
            {
                string result = String.Empty;
                if (payid == (int)PayID.Alipay)
                {
                    result += "支付宝+";
                }
                if (payid == (int)PayID.Tenpay)
                {
                    result += "微信+";
                }
                if (payid == (int)PayID.SPDBank)
                {
                    result += "浦发+";
                }
                if (payid == (int)PayID.TenpayMP)
                {
                    result += "微信公众号+";
                }
                if (string.IsNullOrEmpty(result))
                    result = "-";
                return result.TrimEnd(new char[] { '+' });
            }

            /// <summary>
            /// Maps codes 1 to 4 to the same labels used by the payment status options; any other
            /// value gives the unknown label.
            /// </summary>
            public static string GetPaymentStatus(int payment_status)
            {
                switch (payment_status)
                {
                    case 1:
                        return "待支付";
                    case 2:
                        return "已支付";
                    case 3:
                        return "已取消";
                    case 4:
                        return "已退款";
                    default:
                        return "未知";
                }
            }
        }
        #endregion
        private void pager_OnChangPageIndex(object sender, Controls.PagerEventArgs e)
        {
            // Moves to the page chosen in the pager and keeps the filters; DataTotal is refreshed
            // only if that page is 1.
            this._pageIndex = e.PageIndex;
            Bind();
        }


        private void tbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
                btnKeywordSearch_MouseDown(null, null);
        }



        private void btnKeywordSearch_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _pageIndex = 1;
            _keyword = this.tbKeyword.Text;
            // A non-empty keyword widens the date range to the current calendar year and switches
            // order type and payment status to their "all" entries. An empty keyword only clears
            // _keyword and keeps the other filters.
            if (!string.IsNullOrEmpty(_keyword))
            {
                this.dpStartDate.SelectedDate = this._startDate = new DateTime(DateTime.Today.Year, 1, 1);
                // Starting from January 1, adding a year and subtracting a day gives December 31
                // of the same year.
                this.dpEndDate.SelectedDate = this._endDate = _startDate.AddYears(1).AddDays(-1);
                this.rbToday.IsChecked = this.rbYesterday.IsChecked = this.rbLast7.IsChecked = false;
                ocOrderType[0].isChecked = true;
                // Leaves only index 0, the entry with value 0, checked.
                for (int i = 0; i < ocPaymentStatus.Count; i++)
                    ocPaymentStatus[i].isChecked = i == 0;
            }
            Bind();

        }

        private void Items_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            object item = ((Selector)sender).SelectedItem;
            if (item != null)
            {
                int id = ((OrderInfo)item).id;
                OrderDetailPage detail = new OrderDetailPage(id, this);
                App.mainWindow.navigate(detail);
                // Clearing the selection lets the same row be picked again; the SelectionChanged
                // this raises has a null SelectedItem and is skipped by the check above.
                this.Items.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Both option handlers replace this page with a page instance held by the main window.
        /// </summary>
        private void rbUnLine_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderLocalPage);
        }

        private void rbLine_Checked(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(App.mainWindow.orderSearchPage);
        }



    }
}
