/*
 * The main shell window holds a top bar, a navigation box and a content frame. On load it fills
 * the top bar with the admin's names from App, wires the top-bar and quick-button events, and
 * registers the navigation map, so picking an entry or calling navigate swaps the frame content.
 * Closing asks for confirmation when any shopping cart holds items, unless logout started the
 * close, and after closing it aborts the refund thread held by LoginWindow. Public helpers let
 * other code show a loading overlay and a counted cover mask, which callers open and close in
 * matching pairs.
 */
using SoltaTix.Apis;
using SoltaTix.Controls;
using SoltaTix.Dialog;
using SoltaTix.Pages;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;

namespace SoltaTix
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Set only by logout, so that Closing skips the unsettled-cart prompt when the window
        /// closes to return to the login window.
        /// </summary>
        private bool loginOut;

        /// <summary>
        /// Shared page instances. orderSearchPage is also the page registered under the order entry
        /// in bindNavigate, so navigating there reuses this same object and keeps its state.
        /// </summary>
        public OrderSearchPage orderSearchPage = new OrderSearchPage();
        public OrderLocalPage orderLocalPage = new OrderLocalPage();
     
        public OrderManagerPage orderManagerPage = new OrderManagerPage();

        /// <summary>
        /// Number of DisplayCover calls not yet matched by HideCover; the cover stays visible while
        /// this is above zero.
        /// </summary>
        private int dialogCount = 0;

        public MainWindow()
        {
            InitializeComponent();
            loginOut = false;
            // The remaining setup waits for Loaded, when App.admin is read and the child controls'
            // events are wired.
            this.Loaded += MainWindow_Loaded;
            this.SizeChanged += MainWindow_SizeChanged;
            this.Closing += MainWindow_Closing;
            this.Closed += MainWindow_Closed;
        }

        private void MainWindow_SizeChanged(object sender,SizeChangedEventArgs e)
        {
            // Above 1500 px wide, the dock panel shrinks to 80% of the window in both dimensions,
            // e.g. a 1920x1080 window gives a 1536x864 panel; at 1500 px or less it fills the
            // window.
            if (this.ActualWidth > 1500)
            {
                dockPanel.Width = this.ActualWidth * 0.8;
                dockPanel.Height = this.ActualHeight * 0.8;
            }
            else
            {
                dockPanel.Width = this.ActualWidth;
                dockPanel.Height = this.ActualHeight;
            }
        }

        private void MainWindow_Closed(object sender,EventArgs e)
        {
            // The thread is held by LoginWindow; the null check covers the case where it was never
            // assigned.
            if(LoginWindow.orderRefundThread != null)LoginWindow.orderRefundThread.Abort();
        }

        private void MainWindow_Closing(object sender,System.ComponentModel.CancelEventArgs e)
        {
            // The prompt appears only when at least one cart has items and the close did not come
            // from logout; choosing Cancel sets e.Cancel, which keeps the window open.
            if(!loginOut && App.shoppingCarts.Count(p=>p.Items.Count>0)>0)
            {
                if(MessageBox.Show("购物车尚有物品未结算，确定要退出吗？","提示",MessageBoxButton.OKCancel,MessageBoxImage.Question) == MessageBoxResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {

            TopBox1.ManagerName = App.admin.realName;
            TopBox1.RaceName = App.admin.raceName;

            NavigateBox1.OnNavigate += NavigateBox_OnNavigate;
            bindNavigate();

            TopBox1.OnSearcherClick += TopBox1_OnSearcherClick;
            TopBox1.OnLastPlatformClick += TopBox1_OnLastPlatformClick;
            TopBox1.ChangePwdClick += TopBox1_ChangePwdClick;
            TopBox1.LoginOutClick += TopBox1_LoginOutClick;
            TopBox1.ChoosePrinterClick += TopBox1_ChoosePrinterClick;


            TopBox1.fastBtnBox.DianPingClick += FastBtnBox_DianPingClick;
            TopBox1.fastBtnBox.DialyBalanceClick += FastBtnBox_DialyBalanceClick;
            TopBox1.fastBtnBox.OpenCashClick += FastBtnBox_OpenCashClick;
            TopBox1.fastBtnBox.WorkPlanClick += FastBtnBox_WorkPlanClick;

            TopBox1.MinClick += TopBox1_MinClick;
            TopBox1.MaxClick += TopBox1_MaxClick;
            TopBox1.CloseClick += TopBox1_CloseClick;

            // Double-clicking the top bar reuses the maximize/restore toggle.
            TopBox1.MouseDoubleClick += TopBox1_MaxClick;
		}

        private void FastBtnBox_WorkPlanClick(object sender,RoutedEventArgs e)
        {
            navigate(new WorkPlanPage());
        }

        private void FastBtnBox_OpenCashClick(object sender,RoutedEventArgs e)
        {
            PrintHelper.OpenCash();
        }

        private void TopBox1_CloseClick(object sender,EventArgs e)
        {
            this.Close();
        }

        private void TopBox1_MaxClick(object sender,EventArgs e)
        {
            if (this.WindowState == WindowState.Maximized)
                this.WindowState = WindowState.Normal;
            else
                this.WindowState = WindowState.Maximized;
        }

        private void TopBox1_MinClick(object sender,EventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void FastBtnBox_DialyBalanceClick(object sender,RoutedEventArgs e)
        {
            DaySettlementDialog dialog = new DaySettlementDialog();
            dialog.ShowDialog();
        }

        private void TopBox1_ChoosePrinterClick(object sender,EventArgs e)
        {
            ChoosePrinterDialog dialog = new ChoosePrinterDialog();
            dialog.ShowDialog();
        }

        private void FastBtnBox_DianPingClick(object sender,RoutedEventArgs e)
        {
            HXCodeDialog dialog = new HXCodeDialog("大众点评");
            dialog.ShowDialog();
        }

        private void TopBox1_LoginOutClick(object sender,EventArgs e)
        {
            // Must be set before Close, because Close raises Closing, and that handler reads this
            // flag to skip the cart prompt.
            loginOut = true;
            new LoginWindow().Show();
            this.Close();
        }

        private void TopBox1_ChangePwdClick(object sender,EventArgs e)
        {
            Dialog.ChangePwdDialog.Show();
        }

        private void TopBox1_OnLastPlatformClick(object sender,EventArgs e)
        {
            // The path is appended directly to the "host" app setting, so that setting must end
            // with a slash for the URL to be well formed.
            Process.Start(ConfigurationManager.AppSettings["host"] + "admin/index.aspx");
        }

        private void TopBox1_OnSearcherClick(object sender,SearchOrderArgs e)
        {
            MessageBox.Show(e.Text);
        }

        private void NavigateBox_OnNavigate(object sender,NavigateArgs e)
        {
            navigate(e.Page);
        }

        private void bindNavigate()
        {
            // Keys are the labels handed to NavigateBox, and each value pairs a page instance with
            // a string tag; both the course and order entries use the "Order" tag. Dictionary.Add
            // throws if a label is added twice.
            Dictionary<string,Tuple<Page,string>> map = new Dictionary<string, Tuple<Page,string>>();
            map.Add("课程",new Tuple<Page,string>(new CourseBookSearchPage(),"Order"));
            map.Add("新增订单",new Tuple<Page,string>(new AddOrderPage(),"AddOrder"));
            map.Add("订单",new Tuple<Page,string>(orderSearchPage,"Order"));
            map.Add("首页",new Tuple<Page,string>(new HomePage(),"Home"));
            map.Add("马匹",new Tuple<Page,string>(new HorseManagerPage(),"Horse"));
            map.Add("会员",new Tuple<Page,string>(new UserManagerPage(),"User"));
            map.Add("照片",new Tuple<Page,string>(new PhotoUploadPage(),"Photo"));
            map.Add("统计",new Tuple<Page,string>(new StatisticsPage(),"Statistics"));
            map.Add("报表",new Tuple<Page,string>(new StatisticsReportPage(),"Report"));
            map.Add("提现",new Tuple<Page,string>(new WithDrawPage(),"WithDraw"));
            
            NavigateBox1.SetNavigateList(map);
        }

        public void navigate(Page page)
        {
            // Every navigation makes the quick-button box visible again, whatever page is shown.
            TopBox1.fastBtnBox.Visibility = Visibility.Visible;
            FrameBox.Content = page;
        }

        public void checkPage(string pageName)
        {
            NavigateBox1.CheckPage(pageName);
        }

        #region 通用方法
        /// <summary>
        /// 显示加载提示
        /// </summary>
        /// <param name="text"></param>
        public void LoadingShow(string text)
        {
            loading.Text = text;
            loading.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏加载提示
        /// </summary>
        public void LoadingHide()
        {
            loading.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 当前是否处于加载状态
        /// </summary>
        public bool Loading
        {
            get
            {
                // The loading state is not stored separately; it is read back from the overlay's
                // visibility, so LoadingShow and LoadingHide are its only switches.
                return loading.Visibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// 显示蒙版遮罩
        /// </summary>
        public void DisplayCover()
        {
            dialogCount++;
            coverRectangle.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 隐藏蒙版遮罩
        /// </summary>
        public void HideCover()
        {
            dialogCount--;
            // Only the HideCover that brings the count to zero collapses the cover. For example,
            // with two dialogs open the count is 2, closing the first drops it to 1 and the cover
            // stays, and closing the second hides it.
            if (dialogCount == 0)
                coverRectangle.Visibility = Visibility.Collapsed;
        }

        #endregion

        private void TopBox1_MouseMove(object sender,MouseEventArgs e)
        {
            // The window is dragged only while the left button is held, since DragMove needs a
            // pressed left mouse button.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
    }
}
