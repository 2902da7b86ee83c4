/*
 * A strip of quick-action buttons. Four of them do no work here: each handler re-raises the click
 * through a matching public event, and the hosting window decides what happens. The payment-code
 * button is handled here. It shows the main window's loading overlay, asks the admin service for
 * an authorization code, and opens a browser page with that code appended.
 */
using DAL;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    public partial class FastBtnBox : UserControl
    {
        public delegate void ClickHandler(object sender, RoutedEventArgs e);

        public event ClickHandler DianPingClick;
        public event ClickHandler DialyBalanceClick;
        public event ClickHandler OpenCashClick;
        public event ClickHandler WorkPlanClick;

        public FastBtnBox()
        {
            InitializeComponent();
        }

        //打开收款码页面
        private async void btnCashOnline_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                App.mainWindow.LoadingShow("加载中..");
                var result = await App.admin.GetAuthorCode();
                App.mainWindow.LoadingHide();
                // Only a positive status opens the page. A zero or negative status just closes the
                // overlay, with no message.
                if (result.status > 0)
                {
                    Process.Start("https://cash.example/#/?code=" + result.data.code);
                }
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
            }
            catch (Exception err)
            {
                NLog.LogManager.GetCurrentClassLogger().Error(err, "GetAuthorCode异常");
                App.mainWindow.LoadingHide();
                MessageBox.Show(err.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void btnDianPing_Click(object sender, RoutedEventArgs e)
        {
            // Copying the delegate to a local before the null check means a handler removed in
            // between can't cause a call on null. The same pattern is used for all four events.
            var handler = DianPingClick;
            if (handler != null) handler(sender, e);
        }

        private void btnDialyBalance_Click(object sender, RoutedEventArgs e)
        {
            var handler = DialyBalanceClick;
            if (handler != null) handler(sender, e);
        }

        private void btnOpenCash_Click(object sender, RoutedEventArgs e)
        {
            var handler = OpenCashClick;
            if (handler != null) handler(sender, e);
        }

        private void btnWorkPlan_Click(object sender, RoutedEventArgs e)
        {
            var handler = WorkPlanClick;
            if (handler != null) handler(sender, e);
        }
    }
}
