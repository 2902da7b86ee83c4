/*
 * Holds the state of one pager entry for binding in PagerUserControl: a page number, a "..."
 * spacer or a jump button. Only IsCheck, IsShow and Enable raise PropertyChanged. The other
 * properties notify nothing, so PagerUserControl sets them in object initializers before adding
 * the item.
 */
using System.ComponentModel;
using System.Windows;

namespace SoltaTix.Controls
{
    public class PagerItem : INotifyPropertyChanged
    {
        /// <summary>
        /// The defaults describe a plain page button: unchecked, visible, 36 wide, enabled, with a
        /// light grey background given as a colour string.
        /// </summary>
        private bool _isCheck = false;
        private Visibility _isShow = Visibility.Visible;
        private double _width = 36.0;
        private string _background = "#E7EBEE";

        private bool _enable = true;

        private bool _isChangeBtn = false;
        private bool _isStartBtn = false;
        private bool _isEndBtn = false;
        /// <summary>
        /// A page number from 1 up. PagerUserControl gives the leading "..." spacer the value -1.
        /// </summary>
        private int _pageIndex;
        private string _text;

        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public bool IsCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                OnPropertyChanged("IsCheck");
            }
        }
        public Visibility IsShow
        {
            get { return _isShow; }
            set
            {
                _isShow = value;
                OnPropertyChanged("IsShow");
            }
        }
        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }
        public string Background
        {
            get { return _background; }
            set
            {
                _background = value;
            }
        }
        public bool Enable
        {
            get { return _enable; }
            set
            {
                _enable = value;
                OnPropertyChanged("Enable");
            }
        }

        /// <summary>
        /// Set on the first-page, last-page and spacer entries added around the window. Choosing
        /// one of these rebuilds the window rather than only moving the selection.
        /// </summary>
        public bool IsChangeBtn
        {
            get { return _isChangeBtn; }
            set { _isChangeBtn = value; }
        }
        /// <summary>
        /// Mark the first and the last entry of the current window of consecutive pages. setBtn
        /// uses them so that it does not look for neighbours past the window edges.
        /// </summary>
        public bool IsStartBtn
        {
            get { return _isStartBtn; }
            set { _isStartBtn = value; }
        }
        public bool IsEndBtn
        {
            get { return _isEndBtn; }
            set { _isEndBtn = value; }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        private void OnPropertyChanged(string propertyName)
        {
            // The event is null until something subscribes, hence the check.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
