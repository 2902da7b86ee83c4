/*
 * Modal message dialog with the same button behaviour as the confirm dialog. Each button sets
 * DialogResult, which closes it and is returned by ShowDialog. Unlike the confirm dialog, it puts
 * the title only in the title text block, not in the window title.
 */
using DAL;
using System.Windows;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// 消息对话框
    /// </summary>
    public partial class MessageDialog : BaseDialog
    {
        public MessageDialog(string title, string content)
        {
            InitializeComponent();
            this.tbTitle.Text = title;
            this.tbContent.Text = content;
        }

        /// <summary>
        /// The new modifier hides the base Show, so this static call blocks and returns the
        /// DialogResult.
        /// </summary>
        public static new bool? Show(string title, string content)
        {
            MessageDialog dialog = new MessageDialog(title, content);
            return dialog.ShowDialog();
        }

        public static bool? ShowDialog(Window parent, string title, string content)
        {
            // The caller stays dimmed for the whole time the modal dialog is open.
            parent.Opacity = 0.2;
            MessageDialog dialog = new MessageDialog(title, content);
            var res = dialog.ShowDialog();
            parent.Opacity = 1;
            return res;
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
