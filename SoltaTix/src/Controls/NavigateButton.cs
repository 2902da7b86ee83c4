/*
 * A navigation button that pairs a target Page with two icons and switches between a checked look
 * and an unchecked look. Setting IsCheck swaps the background, the foreground and the exposed
 * Image together. Image raises PropertyChanged, so bindings to it pick up the new icon.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;

namespace SoltaTix.Controls
{
    public class NavigateButton : Button, INotifyPropertyChanged
    {
        /// <summary>
        /// Colours of the checked look. The unchecked look uses a transparent background and the
        /// grey in uncheckForeground.
        /// </summary>
        private SolidColorBrush checkBackground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#211F2A"));
        private SolidColorBrush checkForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#2E77D5"));

        private SolidColorBrush uncheckBackground = Brushes.Transparent;
        private SolidColorBrush uncheckForeground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#636C71"));

        private bool _isCheck;

        private BitmapImage _image_normal;

        private BitmapImage _image_check;

        private BitmapImage _image;



        /// <summary>
        /// Each assignment reapplies the brushes and the icon, even when the value is unchanged.
        /// False shows the normal icon and true shows the _check icon.
        /// </summary>
        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                if (_isCheck)
                {
                    this.Background = checkBackground;
                    this.Foreground = checkForeground;
                    Image = _image_check;
                }
                else
                {
                    this.Background = uncheckBackground;
                    this.Foreground = uncheckForeground;
                    Image = _image_normal;
                }
            }
        }

        /// <summary>
        /// Starts with an empty handler, so onPropertyChanged can invoke it without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };



        public BitmapImage Image
        {
            get { return _image; }
            // The setter is private, so the icon changes only through IsCheck.
            private set
            {
                _image = value;
                onPropertyChanged(new PropertyChangedEventArgs("Image"));
            }
        }

        private void onPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged(this, e);
        }

        
        public Page Page { get; set; }



        public NavigateButton(string text,Page page,string icon)
        {
            // Matches the unchecked look, since _isCheck starts false.
            this.Background = Brushes.Transparent;
            this.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#636C71"));
            this.Content = text;
            this.Page = page;

            // Assigns the field directly, so no PropertyChanged is raised here. The icon name
            // resolves to Resources/<icon>.png and Resources/<icon>_check.png in the application
            // package.
            this._image = _image_normal = new BitmapImage(new Uri("pack://application:,,,/Resources/" + icon + ".png"));
            _image_check = new BitmapImage(new Uri("pack://application:,,,/Resources/" + icon + "_check.png"));

        }
    }
}
