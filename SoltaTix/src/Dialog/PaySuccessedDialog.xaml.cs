/*
 * Confirms a successful member payment by showing the amount paid with the member's mobile and
 * balance, and offers a top-up that refreshes the balance afterwards. Confirm and Cancel close the
 * dialog with true or false.
 */
using System;  
using System.Windows;
using System.Windows.Controls;  
using System.Windows.Input;
using DAL.Model;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// PaySuccessedDialog.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccessedDialog : BaseDialog
    {
        private int userId = 0;
        public PaySuccessedDialog(decimal balance, MemberpayResult.RaceMember member)
        {
            InitializeComponent();
            // member is dereferenced without a null check, so callers must always pass one.
            userId = member.userid;            
            tbMobile.Text = member.mobile;
            tbBalance.Text = member.memberBalance.ToString("N2");
            // N2 gives two decimals with group separators; for example, 1234.5 becomes 1,234.50,
            // followed by the yuan character.
            tbPayment.Text = string.Format("{0:N2}元", balance);
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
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

        private async void btnRecharge_Click(object sender, RoutedEventArgs e)
        {
            // The window is hidden rather than closed while the top-up runs; the balance is
            // re-read only after a successful top-up, and errors keep the old text.
            this.Opacity = 0;
            var dlg = new GoldRechargeDialog(userId);
            var recharged = dlg.ShowDialog();
            this.Opacity = 1;
            if (recharged == true)
            {
                try {
                    var balance = await App.admin.GetRacebalance(userId);
                    tbBalance.Text = balance.data.ToString("N2");
                }
                catch { }
            }

        }
    }
}
