/*
 * Shows a failed member payment, optionally with the member's mobile and balance, and lets the
 * cashier top up the balance or switch to another payment method. Choosing cash, WeChat or Alipay
 * closes the dialog with a true result and replays that button's click on the owning cashier page,
 * so the page runs its own payment path. Recharge hides this window while a top-up dialog runs,
 * then re-reads and shows the new balance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using SoltaTix.Apis;
using SoltaTix.Pages;
using DAL.Model;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// PayFailureDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PayFailureDialog : BaseDialog
    {
        /// <summary>
        /// Page whose payment buttons are clicked on the cashier's behalf; it is set once in the
        /// constructor.
        /// </summary>
        private AddOrderCashierPage parentPage;
        /// <summary>
        /// One synthetic click event is reused for every forwarded button press. It is plain
        /// RoutedEventArgs for Button.ClickEvent, so RaiseEvent runs the page's Click handlers.
        /// </summary>
        private RoutedEventArgs clickEvent = new RoutedEventArgs(Button.ClickEvent);

        /// <summary>
        /// Stays 0 when no member is passed, and is then handed as is to the recharge dialog and
        /// the balance query.
        /// </summary>
        private int userId = 0;

        public PayFailureDialog(AddOrderCashierPage page, string message, MemberpayResult.RaceMember member)
        {
            InitializeComponent();
            tbMessage.Text = message;
            this.parentPage = page;
            if (member == null)
            {
                // With no member there is nothing to show, so the mobile and balance rows are both
                // collapsed.
                panelMobile.Visibility = panelBalance.Visibility = Visibility.Collapsed;
            }
            else
            {
                userId = member.userid;
                tbMobile.Text = member.mobile;
                tbBalance.Text = member.memberBalance.ToString("N2");
            }
        }


        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void btnRecharge_Click(object sender, RoutedEventArgs e)
        {
            // Opacity 0 hides this window without closing it while the modal top-up dialog is
            // open.
            this.Opacity = 0;
            var dlg = new GoldRechargeDialog(userId);
            var recharged = dlg.ShowDialog();
            this.Opacity = 1;
            if (recharged == true)
            {
                try
                {
                    // The balance is re-read only after the top-up reports success, and any
                    // failure leaves the old figure on screen.
                    var balance = await App.admin.GetRacebalance(userId);
                    tbBalance.Text = balance.data.ToString("N2");
                }
                catch { }
            }
        }

        private void Cash_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            // The result is set first, then the page's cash button receives a synthetic click and
            // runs its normal handler.
            parentPage.btnCash.RaiseEvent(clickEvent);
        }

        private void Wechat_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            parentPage.btnWechatpay.RaiseEvent(clickEvent);
        }

        private void Alipay_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            parentPage.btnAlipay.RaiseEvent(clickEvent);            
        }
    }
}
