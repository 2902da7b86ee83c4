/*
 * Collects an 11-character phone number from an on-screen keypad or the keyboard and registers it
 * as a member through App.admin.AddRaceUser. Every keypad button goes to Number_Click, which tells
 * the buttons apart by their Tag, and Enter in the text box is sent down the keypad confirm
 * button's path. Success closes the dialog with DialogResult true; any failure is shown in a
 * MessageDialog while the dialog stays open.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DAL;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// AddUserDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AddUserDialog : BaseDialog
    {
        /// <summary>
        /// The characters accepted as input. Checks use substring containment, so any single digit
        /// 0 to 9 passes.
        /// </summary>
        private const string number = "00123456789";
        public AddUserDialog()
        {
            InitializeComponent();
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) Number_Click(numKeyboard.btnConfirm, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            switch (btn.Tag.ToString())
            {
                case "Number":
                    string digit = btn.Content.ToString();
                    if (!number.Contains(digit))
                        return;
                    txtValue.Text += digit;
                    break;
                case "Delete":
                    if (txtValue.Text.Length == 0)
                        return;
                    // Drops the last character, so "1380" becomes "138".
                    txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    if (txtValue.Text == "")
                        return;
                    // Only exactly 11 characters reach the server, and shorter or longer input is
                    // ignored without a message.
                    if (txtValue.Text.Length != 11)
                        return;
                    try
                    {
                        var result = addRaceUser();
                        // A positive status means the member was added; otherwise the server's own
                        // message is shown.
                        if (result.status > 0)
                        {
                            showMessage("提示", "添加成功！");
                            DialogResult = true;
                        }
                        else
                        {
                            showMessage("提示", result.message);
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception carrying exactly this message text is reported as the user
                        // already being a member, and any other exception shows its own message.
                        if (ex.Message == "序列包含一个以上的元素")
                            showMessage("提示", "该用户已是会员");
                        else
                            showMessage("错误", ex.Message);
                    } break;
                default:
                    break;
            }
        }

        private DAL.Model.CallResult addRaceUser()
        {
            var phone = txtValue.Text;
            return App.admin.AddRaceUser(phone);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        /// <summary>
        /// Blocks typed characters that are not in number, which keeps keyboard input in line with
        /// the keypad.
        /// </summary>
        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!number.Contains(e.Text))
                e.Handled = true;
        }

        private void showMessage(string title, string msg)
        {
            var dialog = new MessageDialog(title, msg);
            dialog.ShowDialog();
        }
    }
}
