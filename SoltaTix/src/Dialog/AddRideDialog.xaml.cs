/*
 * A plain confirm-or-cancel dialog with no data of its own. Confirm closes it with DialogResult
 * true and Cancel with false, and moving the mouse with the left button held drags the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    public partial class AddRideDialog : BaseDialog
    {
        public AddRideDialog()
        {
            InitializeComponent();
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
    }
}
