/*
 * Shows the coaches' bookings for one day. On load and after each day step, it fetches the list
 * for currentDate from App.admin under the main window's loading overlay. It then starts loading
 * each coach's head image and binds the list to coachList. The back button navigates to the
 * HomePage passed to the constructor.
 */
using DAL.Model;
using SoltaTix.Apis;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Pages
{
    /// <summary>
    /// Interaction logic for CoachDailyViewPage.xaml
    /// </summary>
    public partial class CoachDailyViewPage : Page, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void myPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private HomePage parent;

        public CoachDailyViewPage(HomePage parent)
        {
            InitializeComponent();
            this.parent = parent;
            this.Loaded += CoachDailyViewPage_Loaded;
        }

        private DateTime _currentDate = DateTime.Today;
        public DateTime currentDate
        {
            get { return _currentDate; }
            // PropertyChanged is raised on every set, even when the value has not changed.
            set { _currentDate = value; myPropertyChanged("currentDate"); }
        }

        private void CoachDailyViewPage_Loaded(object sender, RoutedEventArgs e)
        {
            loadDatas();
        }

        /// <summary>
        /// If the fetch fails, the previous list stays on screen.
        /// </summary>
        private async void loadDatas()
        {
            var books = await DailyCoachBooks();
            if (books == null)
            {
                return;
            }
            foreach (var coach in books)
            {
                // Each callback writes into its own coach. An image may arrive and set headImage
                // after the list has already been bound.
                var item = coach;
                if (!string.IsNullOrEmpty(item.headurl))
                {
                    CachedImage.LoadImage(item.headurl, res => { item.headImage = res; });
                }
            }
            // Assigning a new array replaces the whole list shown.
            this.coachList.ItemsSource = books;
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e)
        {
            App.mainWindow.navigate(parent);
        }

        private void btnPrevDay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The date changes before the fetch, so DailyCoachBooks reads the new day; the same
            // applies to the next-day button.
            this.currentDate = this.currentDate.AddDays(-1);
            loadDatas();
        }

        private void btnNextDay_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.currentDate = this.currentDate.AddDays(1);
            loadDatas();
        }

        private async Task<DailyCoachBooksResult[]> DailyCoachBooks()
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");
                var result = await App.admin.DailyCoachBooks(this.currentDate);
                // The overlay is hidden before the status check, so it also clears when the server
                // refuses. The catch block hides it when the call throws.
                App.mainWindow.LoadingHide();
                // A status of 0 or below falls through to return null, which makes loadDatas keep
                // the old list.
                if (result.status > 0)
                {
                    return result.datas;
                }
            }
            catch (Exception ex)
            {
                App.mainWindow.LoadingHide();
                // The failure is only logged; no message reaches the user.
                NLog.LogManager.GetCurrentClassLogger().Error(ex, "DailyCoachBooks异常");
            }
            return null;
        }
    }
}
