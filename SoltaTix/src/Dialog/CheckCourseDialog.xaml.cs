/*
 * Confirm-or-cancel dialog that the user drags by holding the left button over its grid, closing
 * with DialogResult true or false. A button inside opens the CheckCoursePanel popup centred on
 * that button.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// CheckCourseDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CheckCourseDialog : BaseDialog
    {
        public CheckCourseDialog()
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

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.CheckCoursePanel.IsOpen = true;
            // StaysOpen keeps the popup up when the user clicks elsewhere, and HorizontalOffset
            // then shifts it 287 units to the right of the centred position.
            this.CheckCoursePanel.StaysOpen = true;
            this.CheckCoursePanel.PlacementTarget = sender as Button;
            this.CheckCoursePanel.Placement = PlacementMode.Center;
            this.CheckCoursePanel.HorizontalOffset = 287;
        }
    }
}
