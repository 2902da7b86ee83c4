/*
 * Logs a user in against the remote service, and falls back to the locally cached credentials only
 * to choose the error message when the network fails. On success it stores the admin in App and
 * sets every shopping cart's maximum discount from it. It then replaces the background refund
 * thread, opens the main window and closes itself.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using DAL;
using DAL.Model;
using NLog;

namespace SoltaTix
{
	public partial class LoginWindow : Window
	{
		public static Thread orderRefundThread;

		public LoginWindow()
		{
			this.InitializeComponent();
		}

		private async void button_Click(object sender, RoutedEventArgs e)
		{
			// Cleared first so that the check after the try block sees an admin only when this
			// attempt succeeded.
			App.admin = null;
			if (string.IsNullOrEmpty(this.txtUsername.Text) || string.IsNullOrEmpty(this.txtPassword.Password))
			{
				MessageBox.Show("请输入用户名和密码！");
				return;
			}
			this.button.Content = "登录中..";
			this.button.IsEnabled = false;
			try
			{
				Admin admin = await Admin.LoginAsync(this.txtUsername.Text, this.txtPassword.Password);
				// Caches the typed password locally so the offline check below can compare against
				// it.
				UserManage.InsertOrUpdate(admin.userId, admin.userName, admin.realName, this.txtPassword.Password, admin.maxDiscount, admin.token);
				App.admin = admin;
			}
			catch (System.Net.WebException ex)
			{
				LogManager.GetCurrentClassLogger().Error(ex, "LoginAsync网络异常");
                // A local match means the password is right and only the network failed; either
                // way no offline login happens.
                if (UserManage.Login(this.txtUsername.Text, this.txtPassword.Password) != null)
                {
                    MessageBox.Show("网络异常,请稍后重试.", "登录失败", MessageBoxButton.OK, MessageBoxImage.Hand); 
                }
                else 
                {
                    MessageBox.Show("无网络情况下密码错误，请输入正确密码重试！", "登录失败", MessageBoxButton.OK, MessageBoxImage.Hand); 
                }
			}
			catch (KnightException ex)
			{
				LogManager.GetCurrentClassLogger().Error(ex, "登录失败");
				MessageBox.Show(ex.Message, "登录失败", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			catch (Exception ex)
			{
				// Any other failure also gives the button back, since Enter logs in only while it is enabled.
				LogManager.GetCurrentClassLogger().Error(ex, "登录失败");
				MessageBox.Show(ex.Message, "登录失败", MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			// Reached on every path, so the button is always restored after an attempt.
			this.button.Content = "登录";
			this.button.IsEnabled = true;
			if (App.admin != null)
			{
				ShoppingCart[] shoppingCarts = App.shoppingCarts;
				for (int i = 0; i < shoppingCarts.Length; i++)
				{
					shoppingCarts[i].maxDiscount = App.admin.maxDiscount;
				}
				if (LoginWindow.orderRefundThread != null)
				{
					// Keeps at most one refund loop, bound to the newly logged-in admin.
					LoginWindow.orderRefundThread.Abort();
				}
				LoginWindow.orderRefundThread = new Thread(new ParameterizedThreadStart(this.orderRefund));
				// A background thread does not keep the process alive after the windows close.
				LoginWindow.orderRefundThread.IsBackground = true;
				LoginWindow.orderRefundThread.Start(App.admin);
				App.mainWindow = new MainWindow();
				App.mainWindow.Show();
				base.Close();
			}
		}

		private void orderRefund(object admin)
		{
			// Never exits by itself; the first refund runs only after the first 60-second wait.
			while (true)
			{
				Thread.Sleep(60000);
				OrderManage.RefundMemberPayOrder(admin as DAL.Model.Admin);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
		}
        /// <summary>
        /// 回车登入
        /// </summary>
        private void txtUsername_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The enabled check blocks a second login while one is in progress; the handler
            // ignores the null sender and args.
            if (e.Key == System.Windows.Input.Key.Return && this.button.IsEnabled)
                this.button_Click(null, null);
        }
	}

}
