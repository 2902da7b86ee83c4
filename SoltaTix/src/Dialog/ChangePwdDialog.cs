/*
 * Lets the signed-in admin change their password. It returns early if any of the three boxes is
 * empty, and shows a message if the two new entries differ. Otherwise it sends the old and new
 * password through App.admin.ChangePassword. When the server reports success, the new password
 * also goes to UserManage.ChangePassword. The dialog closes with true on success or after a
 * not-logged-in exception. Other failures show an error box and leave it open. Show() opens it
 * modally and returns that result.
 */
using DAL;
using DAL.Model;
using System;
using System.Windows;
using System.Windows.Input;
namespace SoltaTix.Dialog
{
    public partial class ChangePwdDialog : BaseDialog
    {
        public ChangePwdDialog()
        {
            InitializeComponent();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // An empty field simply ignores the click, with no message.
            if (string.IsNullOrEmpty(txtPwd_old.Password) || string.IsNullOrEmpty(txtPwd_new.Password) || string.IsNullOrEmpty(txtPwd_new2.Password))
                return;
            if (txtPwd_new.Password != txtPwd_new2.Password)
            {
                MessageBox.Show("新密码2次输入不一致!");
                return;
            }
            try
            {
                CallResult result = await App.admin.ChangePassword(txtPwd_old.Password, txtPwd_new.Password);
                // Any positive status counts as success; zero or negative shows the server's
                // message and keeps the dialog open.
                if (result.status > 0)
                {
                    UserManage.ChangePassword(App.admin.userId, txtPwd_new.Password);
                    MessageDialog.Show("修改密码", "密码修改成功！");
                }
                else
                {
                    MessageBox.Show(result.message, "修改密码失败", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            catch (KnightNotLoginException)
            {
                // After the logout this falls through to DialogResult = true, so the dialog closes
                // rather than staying on screen.
                App.Unlogin();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "修改密码失败", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            DialogResult = true;
        }

        public static bool? Show()
        {
            ChangePwdDialog changePwdDialog = new ChangePwdDialog();
            return changePwdDialog.ShowDialog();
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }
    }
}
