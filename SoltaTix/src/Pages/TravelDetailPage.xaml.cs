/*
 * Shows one travel booking's details and lets staff refund the order, confirm the trip, print
 * receipts and open the customer's page. The Loaded handler fetches a TravelDetailResult, fills
 * the text blocks and lists, and stores the result in data. The refund, confirm and print handlers
 * all read that stored result. After a refund or confirmation succeeds, a balance log entry is
 * written through OrderManage.CreateBalanceLog, a receipt is printed, and the page reloads by
 * calling the Loaded handler directly. Nested view-model classes turn raw appointment, member and
 * student records into display strings and images for binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using WebRequest;
using Common;
using System.ComponentModel;
using SoltaTix.Dialog;
using System.IO;
using System.Collections.ObjectModel;
namespace SoltaTix.Pages
{
    /// <summary>
    /// TravelDetailPage.xaml 的交互逻辑
    /// </summary>
    public partial class TravelDetailPage : Page
    {
        /// <summary>
        /// One row of the Items list, already formatted as display strings; the timeids value holds
        /// one time slot per line.
        /// </summary>
        class Appointments
        {
            public string title { get; set; }
            public string projectType { get; set; }
            public string count { get; set; }
            public string timeids { get; set; }
            public Visibility limitOneself { get; set; }

            /// <summary>
            /// Maps a numeric project type to its label. The 预约 enum value shows as 教练, and any
            /// value not listed falls back to the 预约 label.
            /// </summary>
            public static string GetProjectType(int type)
            {
                switch (type)
                {
                    case (int)ProjectType.预约:
                        return "教练";
                    case (int)ProjectType.马匹:
                        return "马匹";
                    case (int)ProjectType.商品:
                        return "商品";
                    case (int)ProjectType.门票:
                        return "门票";
                    default:
                        return "预约";
                }
            }
        }

        /// <summary>
        /// Member photo entry whose image may arrive after construction; the setter raises
        /// headImage so bound images refresh when a download finishes.
        /// </summary>
        class VipPhoto : NotifyProperty
        {
            BitmapImage _headImage;
            public BitmapImage headImage
            {
                get { return _headImage; }
                private set { _headImage = value; onPropertyChanged(new PropertyChangedEventArgs("headImage")); }
            }
            public string type { get; private set; }

            public VipPhoto(v_Race_UserInfo item, int type)
            {
                this.type = GetVIPTypeDisplay(type);

                if (!string.IsNullOrEmpty(item.identityImage))
                {
                    // The cache path is built by appending the server image path directly after
                    // the cache folder, without adding a separator, so the local layout mirrors
                    // the server path.
                    var filePath = Environment.CurrentDirectory + "/cache" + item.identityImage;
                    if (File.Exists(filePath))
                    {
                        headImage = new BitmapImage(new Uri(filePath));
                    }
                    else
                    {
                        // On a cache miss the download runs asynchronously and the callback
                        // assigns headImage later, so the image stays null until then.
                        SysSourceRequest.DownloadImageAsync(item.identityImage, filePath,
                            res => { headImage = res; });
                    }
                }
            }
            /// <summary>
            /// Only the three crowdfunding types listed get a role label (本人 or 附属人); every other
            /// type shows 未知.
            /// </summary>
            protected string GetVIPTypeDisplay(int type)
            {
                switch (type)
                {
                    case (int)RaceCrowdfindingType.骑行分摊人:
                        return "本人";
                    case (int)RaceCrowdfindingType.营地分摊人_赠送活动:
                    case (int)RaceCrowdfindingType.主分摊人_赠送活动:
                        return "附属人";
                    default:
                        return "未知";
                }
            }
        }

        /// <summary>
        /// Student card for the Students list; avatar loading follows the same cache-or-download
        /// pattern as VipPhoto.
        /// </summary>
        class StudentInfo : NotifyProperty
        {
            BitmapImage _avatar;
            string _realname;
            string _sex;
            DateTime? _birthday;

            public StudentInfo(v_StudentInfo item)
            {
                if (!string.IsNullOrEmpty(item.avatar))
                {
                    var filePath = Environment.CurrentDirectory + "/cache" + item.avatar;
                    if (File.Exists(filePath))
                    {
                        avatar = new BitmapImage(new Uri(filePath));
                    }
                    else
                    {
                        SysSourceRequest.DownloadImageAsync(item.avatar, filePath,
                            res => { avatar = res; });
                    }
                }

                // Falls back to name only when realname is null; an empty realname is kept as it
                // is.
                realname = item.realname ?? item.name;
                // Only sex code 2 shows as 女; any other value, including 0 or an unset code, shows
                // as 男.
                sex = item.sex == 2 ? "女" : "男";
                Birthday = item.birthday;
            }

            public BitmapImage avatar
            {
                get { return _avatar; }
                private set { _avatar = value; onPropertyChanged(new PropertyChangedEventArgs("avatar")); }
            }
            public string realname
            {
                get { return _realname; }
                set { _realname = value; onPropertyChanged(new PropertyChangedEventArgs("realname")); }
            }
            public string sex
            {
                get { return _sex; }
                set { _sex = value; onPropertyChanged(new PropertyChangedEventArgs("sex")); }
            }
            /// <summary>
            /// Write-only because age is derived from it; the setter raises a change for age rather
            /// than for Birthday.
            /// </summary>
            DateTime? Birthday
            {
                set { _birthday = value; onPropertyChanged(new PropertyChangedEventArgs("age")); }
            }
            public string age
            {
                get
                {
                    // Age is the difference in calendar years alone, without checking month or
                    // day. A null birthday shows as "- 岁".
                    var age = _birthday == null ? "- " : (DateTime.Today.Year - _birthday.Value.Year).ToString();
                    return age + "岁";
                }
            }
        }

        /// <summary>
        /// Page to return to when the back button is pressed.
        /// </summary>
        OrderSearchPage parent;
        /// <summary>
        /// Bound to Items once in the constructor and then cleared and refilled on each load, so
        /// the binding never has to be replaced.
        /// </summary>
        ObservableCollection<Appointments> itemSource = new ObservableCollection<Appointments>();

        /// <summary>
        /// Last successful detail result; the refund, confirm and print handlers all read from it.
        /// </summary>
        TravelDetailResult data;
        int travelId;
        v_UserInfo user;

        public TravelDetailPage(int id, OrderSearchPage parent)
        {
            InitializeComponent();
            this.parent = parent;
            this.travelId = id;
            Items.ItemsSource = itemSource;
            Loaded += TravelDetailPage_Loaded;
        }

        /// <summary>
        /// Loaded can fire again when the page is shown again, and it is also called directly after
        /// a refund or confirmation, so every list is rebuilt from scratch. The finally block hides
        /// the loading overlay even when the request throws.
        /// </summary>
        async void TravelDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");
                var res = await App.admin.GetTravelDetailAsync(travelId);
                App.mainWindow.LoadingHide();
                // When status is not positive, nothing is filled in and no message is shown.
                if (res.status > 0)
                {
                    data = res.data;
                    tbArriveTime.Text = "预计到达：" + data.order.arrivetime;
                    DateTime time;
                    // If the arrival time string parses and is already in the past, its background
                    // is highlighted. Unparseable text is shown without the highlight.
                    if (DateTime.TryParse(data.order.arrivetime, out time) && DateTime.Now > time)
                    {
                        tbArriveTime.Background = new SolidColorBrush(Color.FromRgb(255, 99, 91));
                    }
                    ordertitle.Text = data.order.ordertitle;
                    tbOrderCode.Text = data.order.ordercode;
                    tbOrderCreate.Text = "预约日期：" + data.order.appointdate.ToString("yyyy-MM-dd");
                    tbUserName.Text = data.travelItinerary.username;
                    user = data.user;
                    tbUserMobile.Text = user?.mobile;
                    tbHonour.Text = data.honour;
                    panelHonour.Visibility = string.IsNullOrEmpty(data.honour) ? Visibility.Collapsed : Visibility.Visible;
                    tbPrice.Text = string.Format("{0:N2}元", data.order.price);
                    tbPayedAmount.Text = string.Format("{0:N2}元", data.order.payedAmount);
                    tbCouponsAmount.Text = string.Format("{0:N2}元", data.order.coupons_amount);
                    tbRefundAmount.Text = string.Format("{0:N2}元 (手续费：{1:N2}元)", data.order.refund_amount, data.order.deduct_amount);
                    // A null crowdfundingUsers leaves horseList empty. A horse whose
                    // next_brand_resettime is before today gets the 已过期 suffix.
                    horseList.ItemsSource = data.crowdfundingUsers?.Select(h =>
                        new { display = string.Format("马匹「{0}」;有效期:{1:yyyy.MM.dd}{2}", h.horsename, h.next_brand_resettime, h.next_brand_resettime < DateTime.Today ? "(已过期)" : "") });
                    // Confirming the trip is offered only while the itinerary status is 0.
                    btnComplate.Visibility = data.travelItinerary.status == 0 ? Visibility.Visible : Visibility.Collapsed;
                    // Refund is offered only when payment_status is 2 and the order has not
                    // already been refunded.
                    btnRefund.Visibility = data.order != null && data.order.payment_status == 2 && !data.order.refunded
                        ? Visibility.Visible
                        : Visibility.Collapsed;
                    btnPrint.Visibility = Visibility.Visible;

                    itemSource.Clear();
                    for (var i = 0; i < data.appointments.Length; i++)
                    {
                        var item = data.appointments[i];
                        // Each comma-separated hour in timeids becomes an HH:00-HH:45 slot. For
                        // example "9,14" becomes "9:00-9:45" and "14:00-14:45" on two lines, and
                        // "09" parses to 9. A part that is not an integer makes int.Parse throw,
                        // which the catch below reports as 加载失败.
                        itemSource.Add(new Appointments
                        {
                            title = item.title,
                            count = item.count.ToString(),
                            timeids = string.IsNullOrEmpty(item.timeids) ? "-" :
                                string.Join("\r\n", item.timeids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                                    .Select(pp =>
                                        $"{int.Parse(pp)}:00-{int.Parse(pp)}:45")),
                            projectType = Appointments.GetProjectType(item.projectType),
                            limitOneself = item.limitOneself ? Visibility.Visible : Visibility.Collapsed,
                        });
                    }

                    var students = new List<StudentInfo>();
                    foreach (var item in data.students)
                    {
                        students.Add(new StudentInfo(item));
                    }

                    Students.ItemsSource = students;
                }
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "加载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally { App.mainWindow.LoadingHide(); }
        }

        /// <summary>
        /// Maps the ride-card owner code to a label: 1 and 2 have text, and anything else shows
        /// "-".
        /// </summary>
        string GetRideCardOwnerDisplay(int val)
        {
            switch (val)
            {
                case 1:
                    return "骑行券本人";
                case 2:
                    return "非骑行券本人";
                default:
                    return "-";
            }
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.mainWindow.navigate(parent);
        }

        /// <summary>
        /// First asks the server for the refund amount and fee so the confirmation dialog can show
        /// them next to the paid amount. The refund itself is submitted only if the user confirms.
        /// </summary>
        async void btnRefund_Click(object sender, RoutedEventArgs e)
        {
            if (data?.order == null) return;
            try
            {
                OrderRefundResult res = await App.admin.OrderCheckRefund(data.order.id);
                var confirm = MessageConfirmDialog.Show("确认退款吗？",
                    "订单支付金额:" + data.order.real_amount.ToString("F2") +
                    "元\r\n退款金额:" + res.refund_amount.ToString("F2") +
                    "元\r\n退款手续费:" + res.refund_fee.ToString("F2") + "元");
                if (confirm == true)
                {
                    App.mainWindow.LoadingShow("提交中..");
                    var refund = await App.admin.OrderRefundAsync(data.order.ordercode, "");
                    App.mainWindow.LoadingHide();
                    // The refunded total goes to balance when the refund completed immediately,
                    // and to pending otherwise. For example, an amount of 90 with a fee of 10 logs
                    // balance 100 and pending 0 if completed, or balance 0 and pending 100 if not.
                    var balance = refund.completed ? (refund.refund_amount + refund.refund_fee) : 0;
                    var pending = refund.completed ? 0 : (refund.refund_amount + refund.refund_fee);
                    OrderManage.CreateBalanceLog(App.admin,
                        data.order.id.Int2Guid(),
                        OnlineOperates.Refund,
                        CategoryType.Online,
                        (OrderType)data.order.typeid,
                        (PayID)refund.payment_id,
                        0, balance, pending, refund.refund_fee, DateTime.Now, true);
                    MessageDialog.Show("退款", "退款成功！");
                    // Prints two copies marked as refunded, then reloads the page so the refund
                    // button hides and the amounts update.
                    print(true, true);
                    TravelDetailPage_Loaded(null, null);
                }
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally { App.mainWindow.LoadingHide(); }
        }

        /// <summary>
        /// Confirming the trip asks the server to complete the itinerary. It then writes one
        /// Complete balance log per returned payment before reloading and printing.
        /// </summary>
        async void btnComplate_Click(object sender, RoutedEventArgs e)
        {
            if (data == null) return;
            var confirm = MessageConfirmDialog.Show("确认行程", "确认该行程吗？");
            if (confirm == true)
            {
                try
                {
                    App.mainWindow.LoadingShow("提交中..");
                    var res = await App.admin.TravelComplateAsync(data.travelItinerary.id);
                    App.mainWindow.LoadingHide();
                    if (res.status > 0)
                    {
                        var result = res.data;
                        foreach (var item in result)
                        {
                            // Each log entry records the payment's value minus what has already
                            // been refunded on it. For example, 200 paid with 50 refunded logs
                            // 150.
                            OrderManage.CreateBalanceLog(App.admin, data.order.id.Int2Guid(), OnlineOperates.Complete,
                                CategoryType.Online, (OrderType)data.order.typeid, (PayID)item.payid,
                                item.value - item.refundedAmount, 0, 0, 0, DateTime.Now, true);
                        }

                        MessageDialog.Show("确认行程", "行程确认成功！");
                        TravelDetailPage_Loaded(null, null);
                        print(true);
                    }
                    else
                    {
                        MessageBox.Show(res.message, "行程确认失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (KnightNotLoginException)
                {
                    App.Unlogin();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "行程确认失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally { App.mainWindow.LoadingHide(); }
            }
        }

        private void btnPrint_Click(object sender, RoutedEventArgs e)
        {
            // Reprints a single copy, marked as refunded when the order already is.
            print(false, data.order.refunded);
        }

        /// <summary>
        /// Sends the receipt to PrintHelper. Each appointment is printed with count 1 and no
        /// discount, and its time slots are an array or null when it has none. Each payment becomes
        /// a (description, value, 0) tuple, with the description taken from the PayID enum. The
        /// twice and refunded flags are passed through unchanged.
        /// </summary>
        void print(bool twice, bool refunded = false)
        {
            PrintHelper.PrintTravel(data.order.id, data.order.ordercode, data.order.price,
                data.appointments.Select(p => new ProjectInfo
                {
                    title = p.title,
                    price = p.price,
                    count = 1,
                    discount = 0,
                    discountRate = 0,
                    times = string.IsNullOrEmpty(p.timeids) ? null :
                        p.timeids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                            .Select(pp => $"{int.Parse(pp)}:00-{int.Parse(pp)}:45")
                            .ToArray()
                }).ToArray(),
                data.orderPayments.Select(p => new Tuple<string, decimal, decimal>(((PayID)p.payid).GetDescription(), p.value, 0)).ToArray(),
                twice, refunded);
        }

        /// <summary>
        /// Expects the sender to be an Image whose Tag is set and whose Source is a BitmapImage.
        /// The Tag text and the image are passed to the viewer dialog.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (Image)sender;
            ImageShowDialog.Show(img.Tag.ToString(), (BitmapImage)img.Source);
        }

        private void btnUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Does nothing until a load has set a user. Passing this page lets the user page
            // navigate back here, which fires Loaded again.
            if (user == null) return;
            App.mainWindow.navigate(new UserDetailPage(user.id, this));
        }
    }
}
