/*
 * Base window for dialogs: it sets a fixed light background and uses the main window to show its
 * cover once the dialog has loaded, then hides the cover after the dialog closes.
 */
using System.Windows;
using System.Windows.Media;

namespace SoltaTix.Dialog
{
    public class BaseDialog : Window
    {
        public BaseDialog()
        {
            Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#EFF3F6"));
            this.Loaded += new RoutedEventHandler(BaseDialog_Loaded);
            this.Closed += new System.EventHandler(this.BaseDialog_Closed);
        }
        private void BaseDialog_Closed(object sender, System.EventArgs e)
        {
            App.mainWindow.HideCover();
        }

        private void BaseDialog_Loaded(object sender, RoutedEventArgs e)
        {
            App.mainWindow.DisplayCover();
        }
    }
}
