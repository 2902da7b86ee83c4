/*
 * A test window whose buttons each call one request method: binding the machine, logging in and
 * fetching named data sets through the static KnightRequest or a per-window KnightRaceRequest
 * instance.
 */
using DAL;
using DAL.Model;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix
{
    /// <summary>
    /// MethodTestPage.xaml 的交互逻辑
    /// </summary>
    public partial class MethodTestPage : Window
    {
        /// <summary>
        /// This one instance handles both the Login and the GetTravelItineraries buttons, so any
        /// state Login keeps on it is there for the later call.
        /// </summary>
        private KnightRaceRequest knightRaceRequest =new KnightRaceRequest();
        public MethodTestPage()
        {
            InitializeComponent();
        }

        private void btBindMachine_Click(object sender, RoutedEventArgs e)
        {
            // Passes the typed binding key straight through, as the registration window does.
            var h= KnightRequest.BindMachine(tbBindingKey.Text);
        }

        private void btDownloadCurrentDateDatas_Click(object sender, RoutedEventArgs e)
        {
            var dd = KnightRequest.GetData<CallResult>("DownloadCurrentDateDatas");
        }

        private void btLogin_Click(object sender, RoutedEventArgs e)
        {
            var dd = knightRaceRequest .Login(tbUserName.Text,tbPassword.Text);
        }

        private void btGetTravelItineraries_Click(object sender, RoutedEventArgs e)
        {
            // Goes through the instance that Login used, not the static KnightRequest used by the
            // other data buttons.
            var dd = knightRaceRequest.GetData<CallResult>("GetTravelItineraries");
        }

        private void btDownloadHorseDatas_Click(object sender, RoutedEventArgs e)
        {
            var dd = KnightRequest.GetData<CallResult>("DownloadHorseDatas");
        }
    }
}
