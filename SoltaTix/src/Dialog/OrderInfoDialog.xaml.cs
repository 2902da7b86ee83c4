/*
 * Shows a read-only summary of one OrderDetail: order number, print count, creator, grouped items,
 * payments and any refund. It also offers actions whose buttons depend on order status. Everything
 * is filled in Loaded, and the newest remark is read from the database into orderRemark and
 * reloaded after a remark is added. Refund walks each paid payment and refunds non-cash ones
 * through the admin API or records them directly. Cash is refunded only when all others succeeded,
 * and then the order is unlocked and the parent page rebound.
 */
using DAL;
using DAL.DataContext;
using DAL.Model;
using SoltaTix.Apis;
using SoltaTix.Pages;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// Interaction logic for OrderInfoDialog.xaml
    /// </summary>
    public partial class OrderInfoDialog : BaseDialog
    {
        OrderDetail orderDetail;
        OrderLocalPage parent;
        public OrderInfoDialog(OrderDetail orderDetail, OrderLocalPage parent = null)
        {
            InitializeComponent();
            Loaded += OrderInfoDialog_Loaded;
            this.orderDetail = orderDetail;
            this.parent = parent;
        }
        /// <summary>
        /// Newest remark for this order, or null if none exists. loadOrderRemark sets it and it is
        /// handed to AddRemarkDialog.
        /// </summary>
        DAL.DataContext.OrderRemark orderRemark;
        private void OrderInfoDialog_Loaded(object sender, RoutedEventArgs e)
        {
            int? printNumber = OrderManage.GetPrintNumber(orderDetail.orderId);
            tbOrderNO.Text = orderDetail.orderNO;
            // A null from GetPrintNumber shows a fixed label instead of a number.
            tbNumber.Text = printNumber == null ? "未打印" : printNumber.Value.ToString();
            tbCreateOn.Text = orderDetail.creatOn.ToString("yyyy.MM.dd  HH:mm");
            tbCreateBy.Text = orderDetail.createBy;

            // Each of the three lists groups items of one project type by projectId into
            // name-x-count strings. idx gives index 1 to the first group only, e.g. groups A(2),
            // B(1) give {1,"Ax2"}, {0,"Bx1"}. idx is reset before each query because the lambda
            // captures it and ToArray runs the query at once.
            int idx = 0;
            icProjects.ItemsSource = orderDetail.projects.Where(p => p.type == ProjectTypes.AppointmentProject)
                .GroupBy(p => p.projectId)
                .Select(p => new { index = idx++ == 0 ? 1 : 0, value = p.FirstOrDefault().name + (p.Count() == 0 ? "" : "x" + p.Count()) })
                .ToArray();

            idx = 0;
            icCoaches.ItemsSource = orderDetail.projects.Where(p => p.type == ProjectTypes.Coach)
                .GroupBy(p => p.projectId)
                .Select(p => new { index = idx++ == 0 ? 1 : 0, value = p.FirstOrDefault().name + (p.Count() == 0 ? "" : "x" + p.Count()) })
                .ToArray();

            idx = 0;
            icHorses.ItemsSource = orderDetail.projects.Where(p => p.type == ProjectTypes.Horse)
                .GroupBy(p => p.projectId)
                .Select(p => new { index = idx++ == 0 ? 1 : 0, value = p.FirstOrDefault().name + (p.Count() == 0 ? "" : "x" + p.Count()) })
                .ToArray();

            // Payment methods are joined with '+', each followed by its sub-type name in
            // parentheses when one is present.
            tbPayId.Text = string.Join("+", orderDetail.payments.Select(p => p.payId.GetDescription() + (string.IsNullOrEmpty(p.subTypeName) ? "" : "(" + p.subTypeName + ")")));

            tbPrice.Text = string.Format("￥{0:N2}元", orderDetail.price);
            // Discount is list price minus amount paid, e.g. a 100.00 price with 80.00 paid shows
            // 20.00.
            tbDiscount.Text = string.Format("￥{0:N2}元", orderDetail.price - orderDetail.payAmount);

            // The non-member payment is preferred for the main pay line, with the member payment
            // as fallback when none exists. SingleOrDefault throws if more than one payment
            // matches.
            OrderPay orderPay = orderDetail.payments.SingleOrDefault(p => p.payId != PayID.RaceMember);
            if (orderPay == null)
            {
                orderPay = orderDetail.payments.SingleOrDefault(p => p.payId == PayID.RaceMember);
            }

            tbPay.Text = orderPay.payId.GetDescription();
            tbPayment.Text = string.Format("￥{0:N2}元", orderPay.payment - orderPay.refundAmount);

            OrderPay memberPay = orderDetail.payments.SingleOrDefault(p => p.payId == PayID.RaceMember);
            // The member line is hidden for partly paid orders or when no member payment exists.
            if (orderDetail.orderStatus == OrderStatus.PartPay || memberPay == null)
            {
                tbMember.Visibility = Visibility.Collapsed;
                tbMemberPay.Visibility = Visibility.Collapsed;
            }
            else
            {
                tbMember.Text = memberPay.payId.GetDescription();
                tbMemberPay.Text = string.Format("￥{0:N2}元", memberPay.payment - memberPay.refundAmount);
            }

            // Refund is offered only for orders with no balanceId in Pay or printed status.
            // Refund_Click checks the same rule again before acting.
            btnRefund.Visibility = orderDetail.balanceId == null && (orderDetail.orderStatus == OrderStatus.Pay || orderDetail.orderStatus == OrderStatus.已打印) ? Visibility.Visible : Visibility.Collapsed;
            btnContinue.Visibility = orderDetail.orderStatus == OrderStatus.PartPay ? Visibility.Visible : Visibility.Collapsed;
            btnPrint.Visibility = orderDetail.orderStatus == OrderStatus.Pay ? Visibility.Visible : Visibility.Collapsed;

            // Refund details appear only when both the time and the operator are recorded.
            if (orderDetail.refundOn != null && !string.IsNullOrEmpty(orderDetail.refundBy))
            {
                tbRefundOn.Text = orderDetail.refundOn.Value.ToString("yyyy.MM.dd  HH:mm");
                tbRefundBy.Text = orderDetail.refundBy;
                panelRefund.Visibility = Visibility.Visible;
            }
            loadOrderRemark();
        }
        private void loadOrderRemark()
        {
            // Uses a short-lived context per load. The remark with the latest create_on for this
            // order number is the one kept.
            using (BaseEntities entities = BaseEntities.Create())
            {
                orderRemark = entities.OrderRemark.Where(c => c.ordercode == orderDetail.orderNO).OrderByDescending(c => c.create_on).FirstOrDefault();
                if (orderRemark != null)
                {
                    tbMobile.Text = orderRemark.mobile;
                    tbRemark.Text = orderRemark.remark;
                }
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

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            PrintHelper.PrintLocal(orderDetail, false);
        }

        private void Refund_Click(object sender, RoutedEventArgs e)
        {
            // Same rule that sets btnRefund visibility, so a refund cannot run outside it.
            if (orderDetail.balanceId != null || !(orderDetail.orderStatus == OrderStatus.Pay || orderDetail.orderStatus == OrderStatus.已打印))
                return;

            if (MessageBox.Show("确认退款" + orderDetail.realAmount.ToString("N2") + "元吗？", "退款", MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
            {
                try
                {
                    // count tallies refunded payments. exceptionPays maps each non-cash payment ID
                    // to whether its refund succeeded, so Add throws if two paid payments share a
                    // payId.
                    int count = 0;
                    bool isCash = false;
                    var exceptionPays = new System.Collections.Generic.Dictionary<PayID, bool>();
                    System.Collections.Generic.IEnumerable<OrderPay> payments = orderDetail.payments.Where(p => p.payStatus == PayStatus.Pay);
                    foreach (var pay in payments)
                    {
                        // The cash refund is deferred until after the loop and happens only if
                        // every other payment succeeded.
                        if (pay.payId == PayID.Cash)
                        {
                            isCash = true;
                            continue;
                        }
                        else if (pay.payId == PayID.Other)
                        {
                            // Other payments are marked refunded locally without any API call.
                            OrderManage.Refund(orderDetail.orderId, PayID.Other, App.admin);
                            exceptionPays.Add(pay.payId, true);
                            ++count;
                            continue;
                        }

                        exceptionPays.Add(pay.payId, false);

                        // Blocks on the async refund through Result, so a failure inside it
                        // arrives as an AggregateException. The local refund is recorded only on
                        // success.
                        if (App.admin.RefundOrder(pay.tradeNo, pay.payment, "").Result)
                        {
                            exceptionPays[pay.payId] = true;
                            OrderManage.Refund(orderDetail.orderId, pay.payId, App.admin);
                            ++count;
                        }
                    }


                    // The cash drawer opens and the cash refund is recorded only when every
                    // non-cash refund succeeded. With cash as the only payment the dictionary is
                    // empty and the test holds.
                    if (exceptionPays.Values.Count(p => p) == exceptionPays.Keys.Count && isCash == true)
                    {
                        PrintHelper.OpenCash();
                        OrderManage.Refund(orderDetail.orderId, PayID.Cash, App.admin);
                        ++count;
                    }
                    // The dialog closes before the unlock and the result message, whatever the
                    // number of successful refunds.
                    this.Close();

                    OrderManage.TimesUsed_Unlock(App.admin, orderDetail);


                    // Success needs every paid payment counted. For example, cash plus a failed
                    // card gives count 0 of 2, and the message names the card's payment type.
                    if (count == payments.Count())
                        MessageBox.Show("退款成功！", "退款");
                    else
                        MessageBox.Show(string.Format("{0}退款失败！", string.Join(",", exceptionPays.Where(p => !p.Value).Select(p => p.Key.GetDescription()))), "退款");
                    if (parent != null)
                        parent.Bind();
                }
                catch (AggregateException ex)
                {
                    // Exceptions thrown inside the blocked refund task arrive wrapped, and the
                    // inner exception holds the message.
                    MessageBox.Show(ex.InnerException.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
                }

            }
        }

        private void btnContinue_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult ends this dialog before PaySuccessedDialog3 opens modally with
            // the same order and parent page.
            DialogResult = false;
            PaySuccessedDialog3 dialog = new PaySuccessedDialog3(orderDetail, parent);

            dialog.ShowDialog();
        }

        private void OnCopyOrderNOMouseUp(object sender, MouseButtonEventArgs e)
        {
            CopyToClipboard(tbOrderNO.Text);
            MessageBox.Show("订单号复制成功", "提示", MessageBoxButton.OK);
        }

        public static void CopyToClipboard(string text)
        {
            var data = new DataObject();
            data.SetData(DataFormats.Text, text);
            // Passing false means the data is not kept on the clipboard after the application
            // exits.
            Clipboard.SetDataObject(data, false);
        }

        /// <summary>
        /// 添加订单备注
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddRemarkClick(object sender, RoutedEventArgs e) {
            AddRemarkDialog addRemark = new AddRemarkDialog(orderDetail,orderRemark);
            addRemark.ShowDialog();
            // The remark is re-read after the modal dialog closes, so the shown mobile and remark
            // reflect any change.
            loadOrderRemark();
        }
    }
}
