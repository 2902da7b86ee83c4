/*
 * Shows one user's details and that user's horses, loading both from the admin service once the
 * page's Loaded event fires. bindInfo fetches the user record, falls back to linkphone when mobile
 * is null, and wraps the record in UserNotifyInfo, which becomes the DataContext. bindHorse
 * separately turns the horse list into HorseModel rows for itemsControl. Both wrapper types start
 * an image download in their constructor and raise a headImage change notification when the image
 * arrives, so bound images appear after the rest of the data. The back button returns to the page
 * given to the constructor, and a successful recharge re-runs bindInfo.
 */
using DAL.Model;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace SoltaTix.Pages
{
    /// <summary>
    /// UserDetailPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserDetailPage : Page
    {
        /// <summary>
        /// headImage raises a change notification because the download finishes after the object is
        /// already bound.
        /// </summary>
        private class UserNotifyInfo : DAL.Model.NotifyProperty
        {
            private System.Windows.Media.Imaging.BitmapImage _headImage;
            public System.Windows.Media.Imaging.BitmapImage headImage
            {
                get { return this._headImage; }
                private set
                {
                    this._headImage = value;
                    this.onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("headImage"));
                }
            }

            public UserInfoDetail info { get; private set; }

            public UserNotifyInfo(UserInfoDetail item)
            {
                this.info = item;
                // headImage stays null until the download callback runs, and its setter then
                // refreshes the binding.
                KnightCore.DownloadImage(item.headurl, img => this.headImage = img);
            }
        }

        /// <summary>
        /// Only headImage notifies; id, name, date and visible are set once by the object
        /// initializer in bindHorse.
        /// </summary>
        private class HorseModel:NotifyProperty
        {
            private System.Windows.Media.Imaging.BitmapImage _headImage;

            public int id { get; set; }
            public string name { get; set; }
            public string date { get; set; }
            public System.Windows.Visibility visible { get; set; }
            public System.Windows.Media.Imaging.BitmapImage headImage
            {
                get { return this._headImage; }
                private set
                {
                    this._headImage = value;
                    this.onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("headImage"));
                }
            }

            public HorseModel(string headurl)
            {
                // A null or empty URL skips the download and leaves headImage null.
                if (!string.IsNullOrEmpty(headurl))
                {
                    int slash = headurl.LastIndexOf('/');
                    string url = string.Format("{0}m_{1}", headurl.Substring(0, slash + 1), headurl.Substring(slash + 1));
                    KnightCore.DownloadImage(url, img => this.headImage = img);
                }
            }
        }

        /// <summary>
        /// Button_Click navigates back to this page.
        /// </summary>
        private System.Windows.Controls.Page parentPage;
        private int userId;
        private UserNotifyInfo data;


        public UserDetailPage(int userId, System.Windows.Controls.Page page)
        {
            InitializeComponent();

            this.userId = userId;
            this.parentPage = page;
            this.Loaded += UserDetailPage_Loaded;
        }

        private void showMessage(string title, string msg)
        {
            var dialog = new Dialog.MessageDialog(title, msg);
            dialog.ShowDialog();
        }

        private void UserDetailPage_Loaded(object sender, RoutedEventArgs e)
        {
            bindInfo();
            bindHorse();
        }

        private async void bindInfo()
        {
            App.mainWindow.LoadingShow("加载中..");
            var result = await App.admin.GetUserInfoAsync(this.userId);
            // A status of zero or less counts as failure. The loading overlay is hidden before the
            // modal message opens.
            if (result.status <= 0)
            {
                App.mainWindow.LoadingHide();
                showMessage("错误", result.message);
                return;
            }

            // Only a null mobile is replaced. An empty string is kept.
            result.data.mobile = result.data.mobile??result.data.linkphone;
            this.DataContext = this.data = new UserNotifyInfo(result.data);
            App.mainWindow.LoadingHide();
        }

        private async void bindHorse()
        {
            try
            {
                CallMulDataResult<DAL.Model.UserHorseResult> horiesRes = await App.admin.User_HorseList(this.userId);
                // Select is lazy, so the HorseModel objects and their downloads are created when
                // the ItemsControl enumerates the sequence. A reset time earlier than now shows
                // the element bound to visible.
                this.itemsControl.ItemsSource = horiesRes.datas.Select(p => new HorseModel(p.horseheadurl)
                {
                    id = p.id,
                    name = p.horsename,
                    date = p.next_brand_resettime.ToString("yyyy-MM-dd"),
                    visible = p.next_brand_resettime < DateTime.Now ? Visibility.Visible : Visibility.Collapsed
                });
            }
            catch (DAL.KnightNotLoginException)
            {
                // A not-logged-in error goes to App.Unlogin instead of the error dialog.
                App.Unlogin();
            }
            catch (Exception ex)
            {
                showMessage("错误", ex.Message);
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            App.mainWindow.navigate(this.parentPage);
        }


        private void btnCharge_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // This relies on bindInfo having already set DataContext to a UserNotifyInfo.
            var data = this.DataContext as UserNotifyInfo;
            var dialog = new Dialog.GoldRechargeDialog(data.info.id);
            if (dialog.ShowDialog() == true)
            {
                // The user is fetched again so the page shows data as it is after the recharge.
                bindInfo();
            }
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img = sender as Image;
            var data = img.DataContext as UserNotifyInfo;
            // The title uses the nickname, or mobile (possibly the linkphone copied in bindInfo)
            // when the nickname is null or empty.
            var dialog = new Dialog.ImageShowDialog(string.IsNullOrEmpty(data.info.nickname)?data.info.mobile:data.info.nickname, data.headImage);
            dialog.ShowDialog();
        }

        private void txtRealName_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch
            {
            }
        }

        private void btnEdit_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private async void btnSave_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
            }
            catch
            {
            }
        }

        private void btnCancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The edit box and edit panel are hidden and the read-only name grid is shown again.
            this.txtRealName.Visibility = System.Windows.Visibility.Collapsed;
            this.panelEdit.Visibility = System.Windows.Visibility.Collapsed;
            this.gridRealName.Visibility = System.Windows.Visibility.Visible;
        }


    }
}
