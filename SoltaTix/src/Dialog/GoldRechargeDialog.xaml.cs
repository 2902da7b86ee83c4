/*
 * Sells a stored-value recharge to the member whose id is passed in. The Loaded handler fills
 * projectList with the available recharge items. Each of the three pay buttons then follows the
 * same path: creatOrder builds an order for the single checked item, and this dialog hides while a
 * modal payment dialog runs. On confirmation the payment is posted to the server and a local
 * balance log is written with the matching PayID. Any failure in that last step shows an error and
 * leaves this dialog open for another try.
 */
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using NLog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common;
/// <summary>
/// GoldRechargeDialog.xaml 的交互逻辑
/// </summary>
namespace SoltaTix.Dialog
{
    public partial class GoldRechargeDialog : BaseDialog
    {
        private int userId;//会员ID
        /// <summary>
        /// Set as the ItemsSource of itemsControl in the constructor, so items added later in the
        /// Loaded handler appear in the list.
        /// </summary>
        ObservableCollection<Project> projectList = new ObservableCollection<Project>();

        public GoldRechargeDialog(int userId)
        {
            InitializeComponent();
            itemsControl.ItemsSource = projectList;
            this.userId = userId;

            this.Loaded += GoldRechargeDialog_Loaded;
        }

        /// <summary>
        /// One recharge item as listed; creatOrder reads isChecked to find the selected item.
        /// </summary>
        private class Project
        {
            public int id { get; set; }
            public String title { get; set; }
            public bool isChecked { get; set; }
        }

        /// <summary>
        /// A load failure is logged and shown; the list stays empty and every pay button then does
        /// nothing.
        /// </summary>
        async private void GoldRechargeDialog_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var data = await App.admin.Race_BalanceRecharge();
                foreach (var p in data.datas)
                    projectList.Add(new Project() { id = p.id, title = p.title, isChecked = false });
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "储值充值项目加载失败");
                MessageBox.Show(ex.Message, "加载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        CreateOrderResult creatOrder()
        {
            // Returns null when nothing is checked, so the pay handlers simply return.
            // SingleOrDefault throws if more than one item is checked, and that happens outside
            // the try.
            Project p = projectList.SingleOrDefault(prj => prj.isChecked);
            if (p == null) return null;
            try
            {
                // Server failures are logged with the member and recharge ids, shown, and turned
                // into null, so callers only need the null check.
                return App.admin.CreateOrder(userId, OrderType.RaceBalanceRecharge, new { rechargeid = p.id });
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, String.Format("储值充值订单创建失败：userId[{0}],rechargeid[{1}]", userId, p.id));
                MessageBox.Show(ex.Message, "订单创建失败", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        private void Cash_Click(object sender, RoutedEventArgs e)
        {
            CreateOrderResult result = creatOrder();
            if (result == null) return;

            // Opacity hides this dialog without closing it while the modal payment dialog is up,
            // and it is restored whatever that dialog returns.
            this.Opacity = 0;
            CashPayDialog dialog = new CashPayDialog(result.amount);
            var confirmed = dialog.ShowDialog();
            this.Opacity = 1;
            if (confirmed == true)
            {
                try
                {
                    // The server payout comes first and the local log second, so if the payout
                    // throws, no log is written.
                    App.admin.CashPayout(result.orderid);
                    // Among the three pay handlers, this local log call differs only in its PayID.
                    OrderManage.CreateBalanceLog(App.admin, result.orderid.Int2Guid(), OnlineOperates.Recharge, CategoryType.Online,
                        OrderType.RaceBalanceRecharge, PayID.Cash, result.amount, 0, 0, 0, DateTime.Now, false);

                    MessageBox.Show("支付成功！");
                    DialogResult = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void Wechat_Click(object sender, RoutedEventArgs e)
        {
            CreateOrderResult result = creatOrder();
            if (result == null) return;

            this.Opacity = 0;
            // Unlike the cash dialog, WeixinDialog gets no amount; its Value is sent with the
            // order code and amount to PayOrder_Tenpay.
            WeixinDialog dialog = new WeixinDialog();
            var confirmed = dialog.ShowDialog();
            this.Opacity = 1;
            if (confirmed == true)
            {
                try
                {
                    App.admin.PayOrder_Tenpay(result.ordercode, dialog.Value, result.amount);
                    OrderManage.CreateBalanceLog(App.admin, result.orderid.Int2Guid(), OnlineOperates.Recharge, CategoryType.Online,
                        OrderType.RaceBalanceRecharge, PayID.Tenpay, result.amount, 0, 0, 0, DateTime.Now, false);

                    MessageBox.Show("支付成功！");
                    DialogResult = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private void Alipay_Click(object sender, RoutedEventArgs e)
        {
            CreateOrderResult result = creatOrder();
            if (result == null) return;

            this.Opacity = 0;
            // Same flow as the Wechat path, with AliPayDialog's Value sent to PayOrder_Alipay and
            // PayID.Alipay in the log.
            AliPayDialog dialog = new AliPayDialog();
            var confirmed = dialog.ShowDialog();
            this.Opacity = 1;
            if (confirmed == true)
            {
                try
                {
                    App.admin.PayOrder_Alipay(result.ordercode, dialog.Value, result.amount);
                    OrderManage.CreateBalanceLog(App.admin, result.orderid.Int2Guid(), OnlineOperates.Recharge, CategoryType.Online,
                        OrderType.RaceBalanceRecharge, PayID.Alipay, result.amount, 0, 0, 0, DateTime.Now, false);

                    MessageBox.Show("支付成功！");
                    DialogResult = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
    }
}
