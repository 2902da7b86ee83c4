/*
 * Code-behind for a header bar control that shows the current date and time, the race name and a
 * greeting for the manager. It turns its button clicks into public events so the hosting window
 * decides what to do. The change-password, logout and printer buttons sit in a popup opened by the
 * greeting checkbox, and the popup is closed before each of their events is raised. The name
 * properties are write-only and push text straight into the named elements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using SoltaTix.Pages;

namespace SoltaTix.Controls
{
    /// <summary>
    /// TopBox.xaml 的交互逻辑
    /// </summary>
    public partial class TopBox : UserControl
    {
        public TopBox()
        {
            InitializeComponent();
            // The time is set here so it is not blank until the first tick.
            tbDate.Text = DateTime.Now.ToString("yyyy.MM.dd HH:mm");
            DispatcherTimer timer = new DispatcherTimer();
            // The arguments are days, hours, minutes and seconds, so the timer ticks every five
            // seconds. A minute change can therefore show up to five seconds late.
            timer.Interval = new TimeSpan(0, 0, 0, 5);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
            // Stopped while the bar is off screen, so a closed window's timer no longer holds it.
            this.Unloaded += (s, e) => timer.Stop();
            // This restarts the timer when the control is shown again after an Unloaded event.
            this.Loaded += (s, e) => timer.Start();
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            tbDate.Text = DateTime.Now.ToString("yyyy.MM.dd HH:mm");
        }
        public delegate void SearcherEventHandler(object sender, SearchOrderArgs e);
        public delegate void LastPlatformEventHandler(object sender, EventArgs e);
        public event SearcherEventHandler OnSearcherClick;
        public event LastPlatformEventHandler OnLastPlatformClick;
        public event EventHandler ChangePwdClick;
        public event EventHandler LoginOutClick;
        public event EventHandler ChoosePrinterClick;
        public event EventHandler MinClick;
        public event EventHandler MaxClick;
        public event EventHandler CloseClick;
        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Both LastPlatform_Click buttons, the one in column 0 and the one next to the date, raise the
        /// same OnLastPlatformClick event.
        /// </summary>
        private void LastPlatform_Click(object sender, RoutedEventArgs e)
        {
            // The null check skips raising the event when nothing is subscribed.
            if (OnLastPlatformClick != null) OnLastPlatformClick.Invoke(this, new EventArgs());
        }
        /// <summary>
        /// 经理名称
        /// </summary>
        public string ManagerName
        {
            set
            {
                // A value of X shows "Hi～,X" on the checkbox that opens the menu.
                checkbox.Content = string.Format("Hi～,{0}", value);
            }
        }

        public string RaceName
        {
            set { tbRace.Text = value; }
        }

        //显示弹出层
        private void checkbox_Checked(object sender, RoutedEventArgs e)
        {
            popMenu.IsOpen = true;
        }

        private void btnChangePwd_Click(object sender, RoutedEventArgs e)
        {
            // The menu is closed first so it does not stay open over whatever the handler shows.
            popMenu.IsOpen = false;
            // Handlers receive null instead of an EventArgs object, so they must not read e. The
            // same holds for the other menu and window events.
            if (ChangePwdClick != null) ChangePwdClick(this, null);
        }

        private void btnLoginOut_Click(object sender, RoutedEventArgs e)
        {
            popMenu.IsOpen = false;
            if (LoginOutClick != null) LoginOutClick(this, null);
        }

        private void btnChoosePrinter_Click(object sender, RoutedEventArgs e)
        {
            popMenu.IsOpen = false;
            if (ChoosePrinterClick != null) ChoosePrinterClick(this, null);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The close, maximize and minimize buttons leave the popup alone and only notify the
            // host.
            if (CloseClick != null) CloseClick(this, null);
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            if (MaxClick != null) MaxClick(this, null);
        }

        private void btnMin_Click(object sender, RoutedEventArgs e)
        {
            if (MinClick != null) MinClick(this, null);
        }
    }
}
