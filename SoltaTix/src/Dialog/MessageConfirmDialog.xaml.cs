/*
 * Modal yes/no dialog. Confirm sets DialogResult to true and Cancel sets it to false; either one
 * closes the window, and that value is what ShowDialog returns. The static ShowDialog overload
 * also dims a parent window while the dialog is open.
 */
using DAL;
using System.Windows;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// 消息对话框
    /// </summary>
    public partial class MessageConfirmDialog : BaseDialog
    {
        public MessageConfirmDialog(string title, string content)
        {
            InitializeComponent();
            this.Title = this.tbTitle.Text = title;
            this.tbContent.Text = content;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public static new bool? Show(string title, string content)
        {
            MessageConfirmDialog dialog = new MessageConfirmDialog(title, content);
            return dialog.ShowDialog();
        }

        public static bool? ShowDialog(Window parent, string title, string content)
        {
            // ShowDialog blocks until the dialog closes, so the parent gets full opacity back
            // afterwards, whatever the result.
            parent.Opacity = 0.2;
            MessageConfirmDialog dialog = new MessageConfirmDialog(title, content);
            var res = dialog.ShowDialog();
            parent.Opacity = 1;
            return res;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove lets the window be moved by dragging its grid, and it is valid only
                // while the left button is held.
                this.DragMove();
            }
        }

    }
}
