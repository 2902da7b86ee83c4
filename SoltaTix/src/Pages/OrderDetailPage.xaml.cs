/*
 * Loads one order from App.admin when the page is shown and fills its text blocks, its horse list
 * and its appointments grid. The Loaded handler stores the response in data and its user in user.
 * The refund and user-detail handlers read those fields, so they depend on a successful load
 * having finished. A refund first asks the server for the refund figures, shows them for
 * confirmation, and only then submits the refund. Back returns to the page given to the
 * constructor, and the user button opens the user page with this page as its parent.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using SoltaTix.Dialog;

namespace SoltaTix.Pages
{
    /// <summary>
    /// OrderDetailPage.xaml 的交互逻辑
    /// </summary>
    public partial class OrderDetailPage : Page
    {
        /// <summary>
        /// Page to return to when the back button is pressed.
        /// </summary>
        private Page parent;
        /// <summary>
        /// Bound to the Items control in the constructor; refilled on each load, so clearing it is
        /// enough to reset the grid.
        /// </summary>
        private ObservableCollection<Appointments> itemSource = new ObservableCollection<Appointments>();
        private TravelDetailResult data;
        int orderId;

        public OrderDetailPage(int id, Page parent)
        {
            InitializeComponent();
            this.parent = parent;
            this.orderId = id;
            this.Items.ItemsSource = itemSource;
            this.Loaded += new RoutedEventHandler(OrderDetailPage_Loaded);
        }

        /// <summary>
        /// async void, so every failure must be caught here. A login exception sends the app back
        /// to login, and any other exception hides the overlay and shows its message.
        /// </summary>
        private async void OrderDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");

                var result = await App.admin.GetOrderDetailAsync(this.orderId);

                // The overlay is hidden here after a completed call; if the await throws, the
                // catches below hide it.
                App.mainWindow.LoadingHide();
                // When status is zero or below, nothing is filled in and no message is shown.
                if (result.status > 0)
                {
                    this.data = result.data;

                    this.tbArriveTime.Text = "预计到达：" + data.order.arrivetime;
                    DateTime arriveTime;
                    // The arrival label turns red only when the text parses as a date that is
                    // already past; unparsable text leaves the default background.
                    if (DateTime.TryParse(this.data.order.arrivetime, out arriveTime))
                        if (DateTime.Now > arriveTime)
                            tbArriveTime.Background = new SolidColorBrush(Color.FromRgb(255, 99, 91));


                    this.tbOrderCode.Text = this.data.order.ordercode;
                    this.tbOrderCreate.Text = this.data.order.create_on?.ToString("yyyy.MM.dd HH:mm:ss");

                    this.user = this.data.user;
                    this.tbUserName.Text = this.user.nickname;
                    this.tbUserMobile.Text = this.user?.mobile;

                    this.tbHonour.Text = this.data.honour;
                    this.panelHonour.Visibility = string.IsNullOrEmpty(this.data.honour) ? Visibility.Collapsed : Visibility.Visible;

                    // Builds one anonymous item per crowdfunding user with the horse name and
                    // validity date. The suffix is appended only when next_brand_resettime is
                    // before today, and a null list leaves the ItemsSource null.
                    this.horseList.ItemsSource = this.data.crowdfundingUsers?.Select(h => new { text = string.Format("马匹「{0}」;有效期:{1:yyyy.MM.dd}{2}", h.horsename, h.next_brand_resettime, (h.next_brand_resettime < DateTime.Today) ? "(已过期)" : "") });


                    this.tbPrice.Text = string.Format("{0:N2}元", data.order.price);
                    this.tbPayedAmount.Text = string.Format("{0:N2}元", data.order.payedAmount);
                    this.tbCouponsAmount.Text = string.Format("{0:N2}元", data.order.coupons_amount);
                    this.tbRefundAmount.Text = string.Format("{0:N2}元 (手续费：{1:N2}元)", data.order.refund_amount, data.order.deduct_amount);

                    // The refund button appears only when payment_status is 2 and the order is not
                    // yet refunded.
                    this.btnRefund.Visibility = ((data.order != null && data.order.payment_status == 2 && data.order.refunded == false) ? (Visibility.Visible) : (Visibility.Collapsed));

                    itemSource.Clear();
                    for (int i = 0; i < data.appointments.Length; i++)
                    {
                        var item = data.appointments[i];
                        itemSource.Add(new Appointments
                        {
                            title = item.title,
                            count = item.count.ToString(),
                            timeids = string.IsNullOrEmpty(item.timeids) ? "-" : string.Join("\r\n", item.timeids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(pp => string.Format("{0}:00-{0}:45", int.Parse(pp)))),
                            projectType = Appointments.GetProjectType(item.projectType),
                            limitOneself = item.limitOneself ? Visibility.Visible : Visibility.Collapsed
                        });
                    }


                }
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
                return;
            }
            catch (Exception ex)
            {
                App.mainWindow.LoadingHide();
                MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Maps 1 and 2 to the two owner labels; any other value yields "-".
        /// </summary>
        private string GetRideCardOwnerDisplay(int val)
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
            App.mainWindow.navigate(this.parent);
        }

        private async void btnRefund_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.data != null && this.data.order != null)
                {

                    // The refund and fee shown in the dialog come from this check call, while the
                    // paid amount comes from the loaded order.
                    var result = await App.admin.OrderCheckRefund(data.order.id);
                    if (MessageConfirmDialog.Show("确认退款吗？", string.Format("订单支付金额:{0:N2}元\r\n退款金额:{1:N2}元\r\n退款手续费:{2:N2}元", data.order.amount_payable, result.refund_amount, result.refund_fee)) == true)
                    {
                        App.mainWindow.LoadingShow("提交中..");
                        // Submitted by order code with an empty second argument; this runs only
                        // after the user confirms.
                        await App.admin.OrderRefundAsync(data.order.ordercode, "");
                        App.mainWindow.LoadingHide();
                    }

                }
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
            }
            catch (Exception ex)
            {
                // Hides the overlay left up when OrderRefundAsync throws after LoadingShow.
                App.mainWindow.LoadingHide();
                MessageBox.Show(ex.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }

        /// <summary>
        /// The sender must be an Image whose Tag is set and whose Source is a BitmapImage,
        /// otherwise the cast or ToString throws.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            var img = (System.Windows.Controls.Image)sender;
            ImageShowDialog.Show(img.Tag.ToString(), (System.Windows.Media.Imaging.BitmapImage)img.Source);
        }

        /// <summary>
        /// Set by the Loaded handler and used to open the user detail page.
        /// </summary>
        v_UserInfo user;

        private void btnUser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Passing this as the parent lets the user page navigate back here.
            App.mainWindow.navigate(new UserDetailPage(this.user.id, this));
        }



        /// <summary>
        /// Display row for the appointments grid, holding strings and a Visibility that are already
        /// formatted for binding.
        /// </summary>
        class Appointments
        {
            public string title { get; set; }
            public string projectType { get; set; }
            public string count { get; set; }
            public string timeids { get; set; }
            public Visibility limitOneself { get; set; }

            /// <summary>
            /// The 预约 value maps to the 教练 label, and any unlisted value falls back to the 预约
            /// label.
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
        /// Pairs a display label with a head image that arrives through a callback.
        /// </summary>
        class VipPhoto : NotifyProperty
        {
            System.Windows.Media.Imaging.BitmapImage _headImage;
            public System.Windows.Media.Imaging.BitmapImage headImage
            {
                get { return this._headImage; }
                // Raising the change notification here lets bindings refresh whenever the image
                // callback delivers.
                private set { this._headImage = value; this.onPropertyChanged(new PropertyChangedEventArgs("headImage")); }
            }


            public string type { get; private set; }


            public VipPhoto(v_Race_UserInfo item, int type)
            {
                this.type = GetVIPTypeDisplay(type);
                CachedImage.LoadImage(item.identityImage, res =>
                {
                    this.headImage = res;
                });
            }

            /// <summary>
            /// Both gifted-activity types share one label, and any other value is shown as unknown.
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
    }
}
