/*
 * Modal window that shows a titled image and closes with false on cancel; the window can be
 * dragged with the left button.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;


namespace SoltaTix.Dialog
{
    public partial class ImageShowDialog : BaseDialog
    {
        public ImageShowDialog(string title, BitmapImage image)
        {
            InitializeComponent();
            tbTitle.Text = title;
            // This is the XAML image element, hidden by the constructor parameter of the same
            // name.
            this.image.Source = image;
        }

        /// <summary>
        /// Convenience wrapper that builds the dialog and blocks until it closes.
        /// </summary>
        public static bool? Show(string titile, BitmapImage image)
        {
            ImageShowDialog imageShowDialog = new ImageShowDialog(titile, image);
            return imageShowDialog.ShowDialog();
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
