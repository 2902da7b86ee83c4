/*
 * Shows the given KnightNotices by binding the array straight to itemsControl. The dialog has no
 * result beyond closing with false, and holding the left button while moving drags it.
 */
using DAL.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// AnnonucementDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AnnonucementDialog : BaseDialog
    {
        public AnnonucementDialog(KnightNotices[] notices)
        {
            InitializeComponent();
            itemsControl.ItemsSource = notices;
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
    }
}
