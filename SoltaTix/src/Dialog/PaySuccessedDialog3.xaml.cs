/*
 * Collects the unpaid remainder of an existing order by cash, WeChat or Alipay. Once a method's
 * own input dialog returns true, it settles the remainder (the online methods through App.admin),
 * records it with DAL.OrderManage.PayComplete and sets DialogResult to true. That assignment
 * closes the window, and the Closing handler then shows a success message and rebinds the parent
 * order page. Cancelling sets false and skips both.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SoltaTix.Apis;
using DAL.Model;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// PaySuccessedDialog3.xaml 的交互逻辑
    /// </summary>
    public partial class PaySuccessedDialog3 : BaseDialog
    {
        private OrderDetail orderDetail;
        private Pages.OrderLocalPage parent;
        /// <summary>
        /// Outstanding amount, fixed at construction and used both for display and as the sum that
        /// each payment method charges and records.
        /// </summary>
        private decimal remainPay;

        public PaySuccessedDialog3(OrderDetail orderDetail, Pages.OrderLocalPage parent)
        {
            InitializeComponent();
            this.orderDetail = orderDetail;
            this.parent = parent;
            // For example, a payAmount of 100 and a realAmount of 60 leave 40, shown as 40.00.
            remainPay = orderDetail.payAmount - orderDetail.realAmount;
            tbRemainPay.Text = remainPay.ToString("N2");


            this.Closing += PaySuccessedDialog3_Closing;
        }

        private void PaySuccessedDialog3_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing also fires on cancel and on the window's close button, so success is
            // reported only for a true result.
            if (DialogResult == true)
            {
                MessageBox.Show("支付成功！", "支付");
                // parent may be null, in which case only the message is shown.
                if (parent != null) parent.Bind();
            }
        }
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnCash_Click(object sender, RoutedEventArgs e)
        {
            // The drawer opens before the amount dialog, whether or not the cash entry is then
            // confirmed.
            PrintHelper.OpenCash();
            var dlg = new CashPayDialog(remainPay);
            if (dlg.ShowDialog() == true)
            {
                // Cash records the tendered income and the change from the cash dialog, with no
                // trade number.
                DAL.OrderManage.PayComplete(App.admin, orderDetail.orderId, remainPay, PayID.Cash,
                     DateTime.Now, dlg.income, dlg.change, 0, "", null);
                DialogResult = true;
            }
        }

        private async void btnWechat_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new WeixinDialog();

            if (dlg.ShowDialog() == true)
            {
                // The loading overlay is hidden at the start of every exit path, including before
                // PayComplete runs.
                App.mainWindow.LoadingShow("支付中..");
                try
                {
                    var result = await App.admin.TenpayAsync(orderDetail.orderNO, dlg.Value, remainPay);
                    App.mainWindow.LoadingHide();
                    // WeChat's payment time must match yyyyMMddHHmmss exactly; a parse or
                    // PayComplete exception lands in the general catch, so the dialog stays open
                    // and shows the error text.
                    DAL.OrderManage.PayComplete(App.admin, orderDetail.orderId, remainPay, PayID.Tenpay,
                        DateTime.ParseExact(result.gmtPayment, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture),
                        0, 0, 0, "", result.trade_no);
                    DialogResult = true;
                }
                catch (System.Net.WebException)
                {
                    App.mainWindow.LoadingHide();
                    MessageBox.Show("网络原因，支付失败！", "支付失败");
                }
                catch (DAL.KnightNotLoginException)
                {
                    App.mainWindow.LoadingHide();
                    // A lost login sends the app through App.Unlogin instead of showing a message.
                    App.Unlogin();
                }
                catch (Exception ex)
                {
                    App.mainWindow.LoadingHide();
                    MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private async void btnAlipay_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new AliPayDialog();

            if (dlg.ShowDialog() == true)
            {
                App.mainWindow.LoadingShow("支付中..");
                try
                {
                    // Alipay also sends the order's goods detail, and its payment time is read
                    // with the general DateTime.Parse instead of a fixed format.
                    var result = await App.admin.AlipayAsync(orderDetail.orderNO, dlg.Value, remainPay, DAL.OrderManage.GetGoodsDetail(orderDetail.orderId));
                    App.mainWindow.LoadingHide();
                    DAL.OrderManage.PayComplete(App.admin, orderDetail.orderId, remainPay, PayID.Alipay, DateTime.Parse(result.gmtPayment),
                        0, 0, 0, "", result.trade_no);
                    DialogResult = true;
                }
                catch (System.Net.WebException)
                {
                    App.mainWindow.LoadingHide();
                    MessageBox.Show("网络原因，支付失败！", "支付失败");
                }
                catch (DAL.KnightNotLoginException)
                {
                    App.mainWindow.LoadingHide();
                    App.Unlogin();
                }
                catch (Exception ex)
                {
                    App.mainWindow.LoadingHide();
                    MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
