/*
 * Shows one course booking in a draggable dialog and lets the operator confirm, print, refund or
 * nullify it, closing with a true result after any action that changed or printed the booking. The
 * constructor binds the booking to the main grid and enables or dims the action buttons by the
 * booking's status. It then starts two asynchronous loads whose results become the data contexts
 * of the user and student panels. Each click handler checks the status again before acting, keeps
 * a loading dialog up around its server call, and prints through PrintHelper after success. Two
 * nested notify classes turn raw user and student records into bindable display strings.
 */
using DAL.Model;
using SoltaTix.Apis;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SoltaTix.Dialog
{
    public partial class CourseProcessDialog : BaseDialog
    {
        /// <summary>
        /// The booking passed to the constructor; every handler reads status, bookcode and
        /// ordercode from it, and it is never replaced.
        /// </summary>
        private CourseBookItemResult _courseBookItemData;
        /// <summary>
        /// Null until loadUserInfo finishes; kept so the copy-mobile handler can read the number.
        /// </summary>
        private UserNotifyInfo _userNotifyInfo;

        public CourseProcessDialog(CourseBookItemResult courseBookItemData)
        {
            InitializeComponent();
            // The chained assignment both stores the booking for the handlers and makes it the
            // grid's binding source.
            myGrid.DataContext = _courseBookItemData = courseBookItemData;
            // Status 1 enables all three actions; status 2 also enables them but relabels the
            // confirm button, since Confirm_Click only prints for that status; any other status
            // disables them and dims them to half opacity. Opacity is only lowered here, so the
            // enabled cases rely on the default.
            switch (courseBookItemData.status)
            {
                case 1:
                    btn_confirm.IsEnabled = true;
                    btn_refund.IsEnabled = true;
                    btn_nullify.IsEnabled = true;
                    break;
                case 2:
                    btn_confirm.IsEnabled = true;
                    btn_confirm.Content = "打印";
                    btn_refund.IsEnabled = true;
                    btn_nullify.IsEnabled = true;
                    break;
                default:
                    btn_confirm.IsEnabled = false;
                    btn_confirm.Opacity = 0.5;
                    btn_nullify.IsEnabled = false;
                    btn_nullify.Opacity = 0.5;
                    btn_refund.IsEnabled = false;
                    btn_refund.Opacity = 0.5;
                    break;
            }

            // Both loads are started without awaiting, so the constructor returns, and the dialog
            // can be shown, before either panel has data; each panel fills in when its DataContext
            // is set.
            loadUserInfo(courseBookItemData.userid);
            loadStudentInfo(courseBookItemData.studentid);
        }

        private async void loadUserInfo(int userid)
        {
            var res = await App.admin.GetUserInfoAsync(userid);
            // Assigning the field here is what lets btn_copyMobile_Click work once the response is
            // in.
            userDetail.DataContext = _userNotifyInfo = new UserNotifyInfo(res.data);
        }

        private async void loadStudentInfo(int studentid)
        {
            var res = await App.admin.GetStudentInfoAsync(studentid);
            // Unlike the user info, this object is not kept in a field; only the bindings use it.
            studentDetail.DataContext = new StudentNotifyInfo(res.data);
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // DragMove is valid only while the left button is down and throws otherwise, so moves
            // without a pressed button are ignored.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a modal window closes it; false tells the caller nothing
            // changed.
            DialogResult = false;
        }

        private void Refund_Click(object sender, RoutedEventArgs e)
        {
            // Status is checked again because the handler works from the stored booking, not the
            // button state; for other statuses the click does nothing.
            if (_courseBookItemData.status == 1 || _courseBookItemData.status == 2)
            {
                var res = RefundConfirmDialog.ShowDialog(this, _courseBookItemData);
                // Only a true result from the refund dialog closes this one; false or null leaves
                // it open.
                if (res == true)
                    DialogResult = true;
            }
        }

        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            if (_courseBookItemData.status == 1)
            {
                // The loading dialog is closed in finally so it disappears even when the request
                // throws; the exception then leaves the handler and this dialog stays open.
                var loadingDialog = LoadingDialog.ShowLoading(this);
                SimpleResult res;
                try
                {
                    res = await App.admin.CourseComplateAsync(_courseBookItemData.bookcode);
                }
                finally
                {
                    loadingDialog.Close();
                }
                if (res.result)
                {
                    // VIPBookOrderid falls back to 1 when null. This print passes two extra
                    // arguments that the other print calls leave at their defaults.
                    PrintHelper.PrintCourse(_courseBookItemData.VIPBookOrderid ?? 1, _courseBookItemData.ordercode, _courseBookItemData.dis_amount, new ICourseTimeInfo[] { _courseBookItemData }, null, true);
                    MessageDialog.ShowDialog(this, "成功", "课程确认成功");
                    DialogResult = true;
                }
                else
                {
                    // A false result keeps the dialog open so the operator can retry or cancel.
                    MessageDialog.ShowDialog(this, "失败", "课程确认失败");
                }
            }
            else if (_courseBookItemData.status == 2)
            {
                // Status 2 makes no server call; it only prints the booking again, with the
                // loading dialog shown while the print call runs.
                var loadingDialog = LoadingDialog.ShowLoading(this);
                PrintHelper.PrintCourse(_courseBookItemData.VIPBookOrderid ?? 1, _courseBookItemData.ordercode, _courseBookItemData.dis_amount, new ICourseTimeInfo[] { _courseBookItemData });
                loadingDialog.Close();
                DialogResult = true;
            }
            else
            {
                MessageDialog.ShowDialog(this, "失败", "状态错误");
            }
        }
        private async void Nullify_Click(object sender, RoutedEventArgs e)
        {
            if (_courseBookItemData.status == 1 || _courseBookItemData.status == 2)
            {
                // Nothing is sent unless the operator confirms; a false or null answer just
                // returns.
                var confirmed = MessageConfirmDialog.ShowDialog(this, "作废提示", "确定作废该课程？");
                if (confirmed == true)
                {
                    var loadingDialog = LoadingDialog.ShowLoading(this);
                    SimpleResult res;
                    try
                    {
                        res = await App.admin.CourseNullifyAsync(_courseBookItemData.bookcode);
                    }
                    finally
                    {
                        loadingDialog.Close();
                    }
                    if (res.result)
                    {
                        // After a successful nullify the booking is printed and the dialog closes
                        // without a success message, unlike the status-1 confirm path.
                        PrintHelper.PrintCourse(_courseBookItemData.VIPBookOrderid ?? 1, _courseBookItemData.ordercode, _courseBookItemData.dis_amount, new ICourseTimeInfo[] { _courseBookItemData });
                        DialogResult = true;
                    }
                    else
                    {
                        MessageDialog.ShowDialog(this, "失败", "操作失败");
                    }
                }
            }
            else
            {
                MessageDialog.ShowDialog(this, "失败", "状态错误");
            }
        }

        private void btn_copyOrderCode_Click(object sender, RoutedEventArgs e)
        {
            // ordercode comes from the booking passed in, so it is available even before the user
            // and student loads finish.
            Clipboard.SetText(_courseBookItemData.ordercode);
            MessageBox.Show("订单号已复制到剪切板");
        }

        private void btn_copyMobile_Click(object sender, RoutedEventArgs e)
        {
            // Nothing to copy until the user info has arrived, or when the user has no mobile.
            if (string.IsNullOrEmpty(_userNotifyInfo?.user_mobile)) return;
            Clipboard.SetText(_userNotifyInfo.user_mobile);
            MessageBox.Show("手机号已复制到剪切板");
        }

        /// <summary>
        /// Wraps a user record for the user panel; each public setter raises PropertyChanged with
        /// its own name so bindings refresh.
        /// </summary>
        class UserNotifyInfo : NotifyProperty
        {
            private BitmapImage _avatar;
            private string _userRaceVip;
            private string _nickname, _mobile, _sex;
            private DateTime? _birthday;

            public UserNotifyInfo(UserInfoDetail item)
            {
                // The avatar is assigned whenever the loader calls back, and the private setter's
                // notification makes the image appear in the panel then.
                CachedImage.LoadImage(item.headurl, res => { user_avatar = res; });
                // nickname2 is preferred, and nickname is used only when nickname2 is null; an
                // empty nickname2 is still shown.
                user_nickname = item.nickname2 ?? item.nickname;
                user_mobile = item.mobile;
                // Written to the field directly during construction. With a membership the text
                // holds the vip name, the expiry as yyyy-MM-dd and leftDays; without one a fixed
                // caption is shown.
                _userRaceVip = item.UserVip == null ? "没有会籍" : $"{item.UserVip.vipname} 至{item.UserVip.validateDate.ToString("yyyy-MM-dd")}（剩余{item.UserVip.leftDays}天）";
            }

            public BitmapImage user_avatar
            {
                get { return _avatar; }
                private set { _avatar = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("user_avatar")); }
            }
            public string userRaceVip
            {
                get { return _userRaceVip; }
                set { _userRaceVip = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("userRaceVip")); }
            }
            public string user_nickname
            {
                get { return _nickname; }
                set { _nickname = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("user_nickname")); }
            }
            public string user_mobile
            {
                get { return _mobile; }
                set { _mobile = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("user_mobile")); }
            }
            public string user_sex
            {
                get { return _sex; }
                set { _sex = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("user_sex")); }
            }
            /// <summary>
            /// Write-only; setting it raises a change for age, because age is computed from the
            /// stored birthday and has no setter of its own.
            /// </summary>
            private DateTime? Birthday
            {
                set { _birthday = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("age")); }
            }
            public string age
            {
                get
                {
                    // Only the year parts are subtracted, so month and day play no part; with no
                    // birthday a dash replaces the number before the suffix.
                    var age = _birthday == null ? "- " : (DateTime.Today.Year - _birthday.Value.Year).ToString();
                    return age + "岁";
                }
            }
        }

        /// <summary>
        /// Wraps a student record for the student panel, deriving captions for sex, seller and
        /// insurance state.
        /// </summary>
        class StudentNotifyInfo : NotifyProperty
        {
            private string _serviceSellerName;
            private DateTime? _insuranceValidateTime;
            private string _levelName;
            private BitmapImage _avatar;
            private string _realname;
            private string _sex;
            private DateTime? _birthday;

            public StudentNotifyInfo(StudentInfo item)
            {
                CachedImage.LoadImage(item.avatar, res => { avatar = res; });
                realname = item.realname ?? item.name;
                // 1 shows as male; every other value, including any unset or unknown code, shows
                // as female.
                sex = item.sex == 1 ? "男" : "女";
                Birthday = item.birthday;
                levelName = item.levelName;
                // Both values are null when the student has no StudentUserVIP, and the seller name
                // is also null when it has no Seller.
                insuranceValidateTime = item.StudentUserVIP?.insuranceValidateTime;
                serviceSellerName = item.StudentUserVIP?.Seller?.realname;
            }

            public bool hasServiceSeller
            {
                get
                {
                    // False for both null and empty names, while serviceSellerName substitutes its
                    // placeholder only for null.
                    if (string.IsNullOrEmpty(_serviceSellerName)) return false;
                    return true;
                }
            }
            public string serviceSellerName
            {
                get
                {
                    return _serviceSellerName ?? "暂无 请尽快安排";
                }
                set
                {
                    _serviceSellerName = value;
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("serviceSellerName"));
                    // hasServiceSeller is derived from the same field, so it is notified too.
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("hasServiceSeller"));
                }
            }
            public DateTime? insuranceValidateTime
            {
                get { return _insuranceValidateTime; }
                set
                {
                    _insuranceValidateTime = value;
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("insuranceValidateTime"));
                    // The display text and the status are both derived from this value, so each
                    // gets its own notification.
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("insuranceValidateTimeDisplay"));
                    onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("insuranceValidateTimeStatus"));
                }
            }
            public string insuranceValidateTimeDisplay
            {
                get
                {
                    if (!_insuranceValidateTime.HasValue) return "未录入保险日期";
                    // The date must be strictly after today to count as valid, so an expiry of
                    // today falls to the expired branch and reads as expired 0 days. The day count
                    // is truncated toward zero, so an expiry 3.5 days ahead shows 3.
                    if (_insuranceValidateTime > DateTime.Today)
                        return $"保险 至{_insuranceValidateTime?.ToString("yyyy-MM-dd")}（剩余{(int)(_insuranceValidateTime.Value - DateTime.Today).TotalDays}天）";
                    return $"保险 至{_insuranceValidateTime?.ToString("yyyy-MM-dd")}（过期{(int)(DateTime.Today - _insuranceValidateTime.Value).TotalDays}天）";
                }
            }
            public int insuranceValidateTimeStatus
            {
                get
                {
                    // 0 means no date, 1 still valid and 2 expired, using the same strict
                    // comparison as the display text.
                    if (!_insuranceValidateTime.HasValue) return 0;
                    if (_insuranceValidateTime > DateTime.Today)
                        return 1;//在保范围内;
                    else return 2; // 已过期
                }
            }
            public string levelName
            {
                get { return _levelName; }
                set { _levelName = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("levelName")); }
            }
            public BitmapImage avatar
            {
                get { return _avatar; }
                private set { _avatar = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("avatar")); }
            }
            public string realname
            {
                get { return _realname; }
                set { _realname = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("realname")); }
            }
            public string sex
            {
                get { return _sex; }
                set { _sex = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("sex")); }
            }
            private DateTime? Birthday
            {
                // Same rule as the user class: setting the birthday notifies age, which is read
                // from the year parts only.
                set { _birthday = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("age")); }
            }
            public string age
            {
                get
                {
                    var age = _birthday == null ? "- " : (DateTime.Today.Year - _birthday.Value.Year).ToString();
                    return age + "岁";
                }
            }
        }
    }
}
