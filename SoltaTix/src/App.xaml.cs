/*
 * Runs a single-instance check at startup and holds shared static state: three shopping carts, the
 * main window, the logged-in admin and a background thread that syncs orders every minute.
 * OnStartup creates that thread but does not start it. StartWindow starts it after the base data
 * has loaded, and OnExit aborts it along with LoginWindow's refund thread.
 */
using System;
using System.Threading;
using System.Windows;

namespace SoltaTix
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        static Semaphore sem;
        public static DAL.ShoppingCart[] shoppingCarts = new DAL.ShoppingCart[3] { new DAL.ShoppingCart(), new DAL.ShoppingCart(), new DAL.ShoppingCart() };
        public static MainWindow mainWindow;
        public static DAL.Model.Admin admin;
        public static Thread orderSyncThread;

        /// <summary>
        /// Uses mainWindow without a null check, so it must only be called once the main window has
        /// been assigned.
        /// </summary>
        public static void Unlogin()
        {
            mainWindow.LoadingHide();
            MessageBox.Show("用户身份失效，请重新登录!");
        }
        public static void OrderSync()
        {
            // Runs forever on orderSyncThread: every 60 seconds it pushes orders, and it
            // recomputes the daily balance only when UpdateOrder reports success.
            while (true)
            {
                Thread.Sleep(60000);
                if (DAL.OrderManage.UpdateOrder())
                    DAL.OrderManage.UpdateDialyBalance();
            }
        }

        public static Version Version
        {
            get
            {
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            }
        }
        static bool CreateNew()
        {
            bool createSuccess = false;
            // createSuccess comes back false when another process has already created the
            // semaphore named "SoltaTix". The static field keeps the handle referenced for the
            // life of the process.
            sem = new Semaphore(0, 1, "SoltaTix", out createSuccess);
            return createSuccess;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            if (!CreateNew()) //检查已经有一个进程存在  
            {
                MessageBox.Show("程序已运行，请勿重复打开。", "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                Application.Current.Shutdown();
                return;
            }
            orderSyncThread = new Thread(new ThreadStart(OrderSync));
            // A background thread does not keep the process alive after the windows close.
            orderSyncThread.IsBackground = true;
            DispatcherUnhandledException += App_DispatcherUnhandledException;
            base.OnStartup(e);
        }

        void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            NLog.LogManager.GetCurrentClassLogger().Error(e.Exception, e.Exception.Message);
            if (mainWindow != null)
                mainWindow.LoadingHide();
            MessageBox.Show(string.Format("发生错误：{0}，如有疑问请联系开发人员。", e.Exception.Message), "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            // Marking the exception handled keeps the dispatcher running instead of ending the
            // application.
            e.Handled = true;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (LoginWindow.orderRefundThread != null)
                LoginWindow.orderRefundThread.Abort();
            if (orderSyncThread != null)
                orderSyncThread.Abort();
            base.OnExit(e);
        }       
    }
}
