/*
 * Shows the result of a member stored-value payment and collects the rest of the bill. The dialog
 * displays the member's mobile, the member's balance, the amount paid and the amount still due.
 * The caller's callback receives the payment method the cashier picks, and its boolean result
 * decides whether the dialog closes as accepted. A recharge button opens GoldRechargeDialog and
 * then reloads the balance. Any close that has not set DialogResult to true must first be
 * confirmed in a message box.
 */
namespace SoltaTix.Dialog
{
    using System;
    using System.Runtime;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;

    /// <summary>
    /// Interaction logic for PaySuccessedDialog2.xaml
    /// </summary>
    public partial class PaySuccessedDialog2 : BaseDialog
    {
        /// <summary>
        /// Gets this dialog and the chosen PayID. Returning true closes the dialog with
        /// DialogResult true. Returning false leaves it open so another method can be tried.
        /// </summary>
        Func<PaySuccessedDialog2, DAL.Model.PayID, bool> callback;
        /// <summary>
        /// Member id from the constructor, reused by the recharge dialog and the balance refresh.
        /// </summary>
        int userId = 0;
        public PaySuccessedDialog2(decimal balance, decimal remain, DAL.Model.MemberpayResult.RaceMember member, Func<PaySuccessedDialog2, DAL.Model.PayID, bool> callback)
        {
            this.InitializeComponent();
            this.userId = member.userid;
            this.tbMobile.Text = member.mobile;
            // "N2" adds group separators and two decimals, so 1234.5 shows as "1,234.50" under a
            // culture that uses commas.
            this.tbBalance.Text = member.memberBalance.ToString("N2");
            // The balance parameter is shown as the paid amount with a 元 suffix. The remain
            // parameter is shown in tbRemainPay.
            this.tbPayment.Text = string.Format("{0:N2}元", balance);
            this.tbRemainPay.Text = remain.ToString("N2");
            this.callback = callback;
            Closing += PaySuccessedDialog2_Closing;
        }
        private void PaySuccessedDialog2_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A close after Confirm or a successful callback (DialogResult true) passes straight
            // through. Every other close, including Cancel, asks for confirmation, and any answer
            // but OK cancels the close.
            if (DialogResult != true && MessageBox.Show("关闭之后已支付的储值金额会返回至用户账户，确定关闭吗？", "会员支付", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                e.Cancel = true;
        }
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove needs the left button held down, hence the check above.
                this.DragMove();
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnCash_Click(object sender, RoutedEventArgs e)
        {
            // Only closes when the callback accepts the cash payment.
            if (this.callback(this, DAL.Model.PayID.Cash)) this.DialogResult = true;
        }

        private void btnWechat_Click(object sender, RoutedEventArgs e)
        {
            if (this.callback(this, DAL.Model.PayID.Tenpay)) this.DialogResult = true;
        }

        private void btnAlipay_Click(object sender, RoutedEventArgs e)
        {
            if (this.callback(this, DAL.Model.PayID.Alipay)) this.DialogResult = true;
        }
        private async void btnRecharge_Click(object sender, RoutedEventArgs e)
        {
            // Hides this dialog while the modal recharge dialog is open. Opacity is restored
            // whatever the recharge result is.
            this.Opacity = 0;
            GoldRechargeDialog gr = new GoldRechargeDialog(userId);
            var recharged = gr.ShowDialog();
            this.Opacity = 1;
            if (recharged == true)
            {
                try
                {
                    // Reloads the balance only after a confirmed recharge. Failures are swallowed,
                    // leaving the old balance on screen.
                    var balance = await App.admin.GetRacebalance(userId);
                    this.tbBalance.Text = balance.data.ToString("N2");
                }
                catch { }

            }
        }
    }
}
