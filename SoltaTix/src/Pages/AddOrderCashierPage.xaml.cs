/*
 * Cashier screen for the shopping carts in App.shoppingCarts, one cart per tab, where staff set
 * discounts and amounts and take payment for the selected cart. Selecting a tab rebinds the shared
 * panels, keypad fields and audit masks to that cart, and many actions first call Number_Click
 * with the keypad's cancel button to drop any half-typed value. One keypad serves two radio
 * buttons, one for a discount and one for the amount charged, and Input checks each keystroke
 * before showing it. Each payment handler runs vertify, creates the order and locks online horse
 * and coach time slots through checkHorseCoach. On success it records the payment through
 * OrderManage.PayComplete and calls finish, which prints the order and moves to the next non-empty
 * cart or back to the parent page.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Threading.Tasks;
using SoltaTix.Dialog;
using SoltaTix.Apis;

using Common;
using DAL;
using DAL.Model;
using SoltaTix.Controls;

namespace SoltaTix.Pages
{
    /// <summary>
    /// AddOrderCashierPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrderCashierPage : Page
    {
        #region Member
        /// <summary>
        /// Page that Back navigates to; its SelectIndex carries the chosen cart tab both ways, read
        /// in the constructor and written in Back.
        /// </summary>
        AddOrderPage parentPage;

        /// <summary>
        /// 折扣按钮
        /// </summary>
        class DiscountButton
        {
            /// <summary>
            /// Lowest rate the current admin may grant; limit compares discount against it.
            /// </summary>
            decimal maxDiscount;

            /// <summary>
            /// 折扣
            /// </summary>
            public decimal discount { get; private set; }

            /// <summary>
            /// 按钮显示文本
            /// </summary>
            public string text
            {
                get
                {
                    // A rate of 0 marks the cancel button; any other rate is shown in tenths, so
                    // 0.88 becomes 8.80, formatted N1 as "8.8折", and 0.95 becomes "9.5折".
                    return this.discount == 0 ? "取消折扣" : (this.discount * 10).ToString("N1") + "折";
                }
            }

            /// <summary>
            /// 最低折扣限制
            /// </summary>
            public Visibility limit
            {
                get
                {
                    if (this.discount == 0)
                        return Visibility.Collapsed;

                    // Visible only for rates below the admin's limit: with maxDiscount 0.8 the 0.7
                    // button shows the marker and the 0.9 button does not, and a rate equal to the
                    // limit counts as allowed.
                    return this.discount >= maxDiscount ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            public DiscountButton(decimal discount, decimal maxDiscount)
            {
                this.discount = discount;
                this.maxDiscount = maxDiscount;
            }
        }
        
        /// <summary>
        /// 关联收款对话框的是否关闭属性
        /// </summary>
        DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Grid));

        /// <summary>
        /// 正则表达式：匹配1至9.9之间的数（最多一位小数）
        /// </summary>
        Regex rxDiscount = new Regex(@"^[1-9](\.[1-9]?)?$");

        /// <summary>
        /// 正则表达式：匹配正整数或2位小数
        /// </summary>
        Regex rxMoney = new Regex(@"^([1-9]\d*|0)(\.\d{0,2})?$");
        #endregion

        #region Member Method
        public AddOrderCashierPage(AddOrderPage parentPage)
        {
            InitializeComponent();

            this.parentPage = parentPage;

            // Each button's DataContext supplies its rate to Discount_Click and its text and limit
            // marker to the XAML; rates are fractions where 1 means no discount, the value the
            // cancel path in Discount_Click restores.
            btnDiscount1.DataContext = new DiscountButton(0.95M, App.admin.maxDiscount);
            btnDiscount2.DataContext = new DiscountButton(0.9M, App.admin.maxDiscount);
            btnDiscount3.DataContext = new DiscountButton(0.88M, App.admin.maxDiscount);
            btnDiscount4.DataContext = new DiscountButton(0.7M, App.admin.maxDiscount);
            btnDiscount5.DataContext = new DiscountButton(0.6M, App.admin.maxDiscount);
            btnDiscount7.DataContext = new DiscountButton(0.5M, App.admin.maxDiscount);
            btnDiscount8.DataContext = new DiscountButton(0.48M, App.admin.maxDiscount);
            // The cancel button carries rate 0, which Discount_Click treats as removing discounts
            // from the checked items.
            btnDiscount0.DataContext = new DiscountButton(0M, 0M);
            
            // Tabs are bound to carts by position, so a tab index is also a cart index; remind and
            // finish rely on this.
            tabItem1.DataContext = App.shoppingCarts[0];
            tabItem2.DataContext = App.shoppingCarts[1];
            tabItem3.DataContext = App.shoppingCarts[2];
            
            // When this changes the selection, tabControl_SelectionChanged runs before Loaded
            // while loaded is still false, so it binds the shared panels but shows no audit
            // message.
            tabControl.SelectedIndex = parentPage.SelectIndex;

            // The callback fires on every change of the mask's Visibility, shown or hidden, and
            // cancels keypad entry so a typed value does not outlive the mask appearing or going
            // away.
            descriptor.AddValueChanged(mask, delegate(object o, EventArgs e)
            {
                Number_Click(numKeyboard.btnCancel, null);/// 当弹出框被关闭时，触发这个方法
            });

            this.Loaded += AddOrderCashierPage_Loaded;
        }

        void AddOrderCashierPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Descriptor used to watch each reminder GIF's Visibility.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Image));

            // Slides the panels in from off screen: the right one starts one width to the right,
            // the left one one width to the left, and both end at 0.
            beginStoryboard(rightPanel.ActualWidth, 0, rightPanel);
            beginStoryboard(-leftPanel.ActualWidth, 0, leftPanel);

            // Takes the third child of each tab item's root panel as its reminder GIF; this
            // depends on the tab item template, and a different layout gives null from the as cast
            // or an index error.
            var imgReminds = new GifImage[] {
                (((VisualTreeHelper.GetChild(tabItem1, 0) as Panel).Children[2]) as GifImage),
                (((VisualTreeHelper.GetChild(tabItem2, 0) as Panel).Children[2]) as GifImage),
                (((VisualTreeHelper.GetChild(tabItem3, 0) as Panel).Children[2]) as GifImage) 
            };

            foreach (var img in imgReminds)
            {
                // The GIF resource is loaded into each image again on every load of the page.
                img.setImage(App.GetResourceStream(new Uri("/Resources/NewIcon.gif", UriKind.Relative)).Stream);

                // Re-runs remind whenever the image's visibility changes, which is how an audit
                // result arriving later gets animated and announced. It is added on the first load
                // only, so a page shown again does not remind once per load.
                if (!loaded)
                    dpd.AddValueChanged(img, (o, arg) =>
                        remind(o as GifImage)
                    );
                // Called directly once so a reminder that is already visible animates and, for the
                // selected tab, announces itself.
                remind(img);
            }
            loaded = true;
        }

        /// <summary>
        /// False until the first Loaded finishes; it keeps the visibility handlers from being added
        /// twice and stops tabControl_SelectionChanged from showing audit messages during
        /// construction.
        /// </summary>
        bool loaded = false;
        

        void remind(GifImage img)
        {
            // Reminders are acted on only while this page is the main frame's content, so a change
            // arriving while another page is shown is not announced then; the next Loaded calls
            // remind again.
            if (App.mainWindow.FrameBox.Content != this)
                return;

            if (img.Visibility == Visibility.Visible)
            {
                img.StartAnimate();
                // Tag holds the image's tab index, so the message appears only for the cart on
                // screen; reminders on other tabs just animate until their tab is selected, where
                // tabControl_SelectionChanged shows the message.
                if (Convert.ToInt32(img.Tag) == tabControl.SelectedIndex)
                {
                    var cart = App.shoppingCarts[tabControl.SelectedIndex];
                    MessageDialog.Show("新消息", string.Format("你提交的购物车{0}的折扣申请已经审核，\r\n审核结果：{1}", tabControl.SelectedIndex + 1, ShoppingCart.auditStatusName[cart.auditStatus]));
                    // Cleared so tabControl_SelectionChanged does not announce the same result
                    // again.
                    cart.newRemind = false;
                }
            }
            else
                img.StopAnimate();
        }

        /// <summary>
        /// Animates target's RenderTransform.X from from to to over 0.8 seconds, slowing down over
        /// the last 80 percent; HoldEnd keeps the panel at the end value. The target needs a render
        /// transform with an X property, such as a TranslateTransform, or the property path cannot
        /// resolve.
        /// </summary>
        void beginStoryboard(double from, double to, Panel target)
        {
            Storyboard storyBoard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation();
            doubleAnimation.From = from;
            doubleAnimation.To = to;
            doubleAnimation.Duration = new Duration(TimeSpan.FromSeconds(0.8));
            doubleAnimation.FillBehavior = FillBehavior.HoldEnd;
            doubleAnimation.DecelerationRatio = 0.8;

            Storyboard.SetTarget(doubleAnimation, target);
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath("RenderTransform.X"));

            storyBoard.Children.Add(doubleAnimation);

            storyBoard.Begin(target);
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The controls below are shared by every tab, so each selection rebinds them to the
            // chosen cart; the keypad is then cancelled so a value typed for the previous cart is
            // not confirmed against this one.
            var cart = App.shoppingCarts[tabControl.SelectedIndex];

            rbDiscount.DataContext = cart;

            mask.DataContext = cart;
            maskSubmit.DataContext = cart;
            maskAuditing.DataContext = cart;

            shoppingCartPanel.DataContext = cart;
            gridCaculate.DataContext = cart;

            Number_Click(numKeyboard.btnCancel, null);

            if (loaded)
            {
                // Only after the first load, so the initial selection made in the constructor
                // shows no dialog before the page is visible.
                if (cart.newRemind)
                {

                    MessageDialog.Show("新消息", string.Format("你提交的购物车{0}的折扣申请已经审核，\r\n审核结果：{1}", tabControl.SelectedIndex + 1, ShoppingCart.auditStatusName[cart.auditStatus]));
                    cart.newRemind = false;
                }
            }
        }
        #endregion

        #region ShoppingCart Method

        /// <summary>
        /// 移除购物车商品
        /// </summary>
        private void CartItemRemove(object sender, MouseButtonEventArgs e)
        {
            // The clicked row's DataContext is the CartItem; keypad entry is cancelled afterwards
            // so a typed amount is not confirmed against the changed total.
            var curCartItem = (sender as FrameworkElement).DataContext as CartItem;
            App.shoppingCarts[tabControl.SelectedIndex].RemoveItem(curCartItem);
            Number_Click(numKeyboard.btnCancel, null);
        }

        /// <summary>
        /// 清空购物车按钮点击
        /// </summary>
        private void ClearCart(object sender, MouseButtonEventArgs e)
        {
            // Clears only the selected tab's cart; the other carts are untouched.
            App.shoppingCarts[tabControl.SelectedIndex].Clear();
        }

        /// <summary>
        /// 返回按钮点击
        /// </summary>
        private void Back(object sender, MouseButtonEventArgs e)
        {
            // Hands the tab index back so the parent page shows the same cart.
            parentPage.SelectIndex = tabControl.SelectedIndex;
            App.mainWindow.navigate(parentPage);
        }

        #endregion

        #region 数字和折扣处理
        /// <summary>
        /// 数据键盘点击
        /// </summary>
        private void Number_Click(object sender, RoutedEventArgs e)
        {

            // The keypad feeds whichever radio button is checked; with neither checked, every key,
            // cancel included, does nothing.
            if (rbDiscount.IsChecked == true)//折扣
            {
                // Accepts 1 up to but not including 10 with at most one decimal: 8.5 gives 85 with
                // floor 85 and passes, while 8.55 gives 85.5 against floor 85 and fails.
                Func<decimal, bool> vertify = p => p >= 1 && p < 10 && Math.Floor(p * 10) >= p * 10;

                Input(
                    rbDiscount,
                    sender as Button,
                    content =>
                    {
                        decimal result;
                        // Each keystroke is checked on the text it would produce. rxDiscount takes
                        // a digit 1 to 9, optionally a point and one digit 1 to 9, so "8", "8."
                        // and "8.5" pass but "0", "10" and "8.0" do not; "8." parses as 8, so a
                        // point can be typed before its digit.
                        return rxDiscount.IsMatch(content) && decimal.TryParse(content, out result) && vertify(result);
                    },
                    result =>
                    {
                        if (!vertify(result))
                        {
                            MessageBox.Show("折扣必须在1至10之间,并且只允许小数点后一位！");
                            return false;
                        }
                        // A confirmed 8.5 becomes the rate 0.85 that SetDiscount applies to the
                        // checked items.
                        this.SetDiscount(result / 10);
                        return true;
                    });
            }

            else if (rbIncome.IsChecked == true)//金额
            {
                Input(
                   rbIncome,
                   sender as Button,
                   content =>
                   {
                       decimal result;
                       // rxMoney takes 0 or a number without leading zeros, optionally followed by
                       // a point and up to two decimals, so "0", "12." and "12.34" pass while
                       // "012" and "1.234" do not; the value must also lie between 0 and the
                       // cart's totalProjectPrice.
                       if (rxMoney.IsMatch(content) && decimal.TryParse(content, out result))
                       {
                           result = result.Cut2Digits();
                           var sc = App.shoppingCarts[tabControl.SelectedIndex];
                           return result >= 0 && result <= sc.totalProjectPrice;
                       }
                       return false;
                   },
                   result =>
                   {
                       var sc = App.shoppingCarts[tabControl.SelectedIndex];
                       // With a project total of 0 the entry is accepted and closed without
                       // adjusting anything.
                       if (sc.totalProjectPrice == 0)
                           return true;

                       result = result.Cut2Digits();
                       if (result > sc.totalProjectPrice)
                       {
                           MessageBox.Show("项目金额不能大于总项目金额");
                           return false;
                       }
                       else if (result < 0)
                       {
                           MessageBox.Show("项目金额不能小于0");
                           return false;
                       }
                       // Only a value within 0 to totalProjectPrice reaches AdjustIncome;
                       // returning true lets Input uncheck rbIncome, which rebinds the display to
                       // totalProjectIncome.
                       sc.AdjustIncome(result);
                       return true;

                   });
            }

        }

        /// <summary>
        /// 输入
        /// </summary>
        /// <param name="rbtn"></param>
        /// <param name="btn"></param>
        /// <param name="numberClick">数字点击</param>
        /// <param name="confirmClick">确定输入</param>
        private void Input(RadioButton rbtn, Button btn, Func<string, bool> numberClick, Func<decimal, bool> confirmClick)
        {
            // The radio button's Content doubles as the input buffer, so the typed text lives in
            // the control itself.
            string content = rbtn.Content.ToString();

            // Each keypad button's Tag names its role, and for Number keys its Content supplies
            // the character to append.
            switch (btn.Tag.ToString())
            {
                case "Number":
                    // The candidate text is validated before it is kept, so a rejected key leaves
                    // the buffer unchanged.
                    if (numberClick(content + btn.Content.ToString()))
                    {
                        content += btn.Content.ToString();
                        rbtn.Content = content;
                    }
                    break;

                case "Delete":
                    // Delete on an empty buffer is ignored.
                    if (content.Length == 0)
                        return;
                    content = content.Substring(0, content.Length - 1);
                    rbtn.Content = content;
                    break;

                case "Cancel":
                    // Unchecking discards the buffer through the Unchecked handlers: the discount
                    // field shows its prompt again and the amount field is rebound to the cart
                    // total.
                    rbtn.IsChecked = false;
                    break;

                case "Confirm":

                    // Confirming an empty buffer just closes the entry, the same as cancel.
                    if (rbtn.Content.ToString().Length == 0)
                    {
                        rbtn.IsChecked = false;
                        break;
                    }

                    decimal result;
                    if (decimal.TryParse(rbtn.Content.ToString(), out result))
                    {
                        // When confirmClick rejects the value the field stays checked and keeps
                        // its text, so the operator can correct it.
                        if (confirmClick(result))
                        {
                            rbtn.IsChecked = false;
                        }

                    }
                    else
                    {
                        MessageBox.Show("输入无效!");

                    }

                    break;
            }

        }

        /// <summary>
        /// 金额取消选择时触发
        /// </summary>
        private void rbIncome_Unchecked(object sender, RoutedEventArgs e)
        {
            // Restores the live binding so the field shows totalProjectIncome again, resolved
            // against rbIncome's data context, which follows the selected cart.
            rbIncome.SetBinding(RadioButton.ContentProperty, new Binding("totalProjectIncome") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
        }

        private void rbIncome_Checked(object sender, RoutedEventArgs e)
        {
            // Assigning text replaces the bound total with an empty buffer, which is why
            // rbIncome_Unchecked has to create the binding again.
            rbIncome.Content = "";
        }

        private void RadioButton_KeyDown(object sender, KeyEventArgs e)
        {
            if (((RadioButton)sender).IsChecked == true)
            {
                // Digit keys on the main row and the number pad map to the keypad's digit buttons:
                // Key.D7 prints as "D7" and Key.NumPad7 as "NumPad7", and removing "NumPad" before
                // "D" leaves "7" in both, where the reverse order would leave "NumPa7".
                if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
                {
                    var n = int.Parse(e.Key.ToString().Replace("NumPad", "").Replace("D", ""));
                    Number_Click(numKeyboard.btnNumbers[n], null);
                }
                else if (e.Key == Key.OemPeriod)
                    Number_Click(numKeyboard.btnPoint, null);
                else if (e.Key == Key.Back)
                    Number_Click(numKeyboard.btnDelete, null);
                else if (e.Key == Key.Return)
                    Number_Click(numKeyboard.btnConfirm, null);
                else if (e.Key == Key.Escape)
                    Number_Click(numKeyboard.btnCancel, null);
            }
            // Every key is marked handled, checked or not, so the radio button's own keyboard
            // behaviour does not also run.
            e.Handled = true;
        }


        /// <summary>
        /// 折扣没被选择时触发
        /// </summary>
        private void rbDiscount_Unchecked(object sender, RoutedEventArgs e)
        {
            // Shows the prompt again once discount entry ends.
            rbDiscount.Content = "输入折扣";
        }

        /// <summary>
        /// 折扣选择时触发
        /// </summary>
        private void rbDiscount_Checked(object sender, RoutedEventArgs e)
        {
            rbDiscount.Content = "";
        }

        /// <summary>
        /// 设置折扣
        /// </summary>
        private void SetDiscount(decimal discount)
        {
            var sc = App.shoppingCarts[tabControl.SelectedIndex];
            // Nothing happens when no item is checked.
            CartItem[] cartItems = sc.Items.Where(p => p.isCheck).ToArray();
            if (cartItems.Length != 0)
            {
                // Before the new rate is applied, items still at a discount of 1 get their income
                // reset to the project's price; the cast requires item.project to be a Project
                // here.
                foreach (var item in sc.Items.Where(p => p.project.discount == 1))
                    item.project.income = ((Project)item.project).price;

                // Checked items take the new rate and are unchecked, so the next discount applies
                // only to a fresh selection.
                foreach (var item in cartItems)
                {
                    item.project.discount = discount;
                    item.isCheck = false;
                }

            }
        }

        /// <summary>
        /// 折扣按钮点击
        /// </summary>
        private void Discount_Click(object sender, RoutedEventArgs e)
        {
            // The rate comes from the DiscountButton bound to the clicked button.
            decimal discount = ((DiscountButton)((FrameworkElement)sender).DataContext).discount;

            // A positive rate goes to the checked items; 0 from the cancel button puts each
            // checked item below 1 back to 1, and checked items are unchecked either way.
            if (discount > 0)
                this.SetDiscount(discount);
            else
            {
                var sc = App.shoppingCarts[tabControl.SelectedIndex];

                foreach (var item in sc.Items.Where(p => p.isCheck))
                {
                    if (item.project.discount < 1) item.project.discount = 1;
                    item.isCheck = false;
                }
            }
        }

        /// <summary>
        /// 全选项目
        /// </summary>
        private void AllCheck_Click(object sender, RoutedEventArgs e)
        {
            // gridCaculate is rebound to the selected cart on every tab change, so its DataContext
            // is the current cart.
            var shoppingCart = (ShoppingCart)gridCaculate.DataContext;
            shoppingCart.allCheck = !shoppingCart.allCheck;
        }

        #endregion

        #region 支付、授权、审核
        private bool vertify(ShoppingCart shoppingCart)
        {
            // Confirms any pending keypad entry first so a typed discount or amount is applied
            // before the cart is checked.
            Number_Click(numKeyboard.btnConfirm, null);
            // A cart with limit set can be paid only once its auditStatus is 1; otherwise this
            // returns false without a message.
            if (shoppingCart.limit && !(shoppingCart.auditStatus == 1))
                return false;
            else if (shoppingCart.Items.Count == 0)
            {
                MessageBox.Show("购物车为空！");
                return false;
            }
            else if (shoppingCart.totalIncome < 0)
            {
                MessageBox.Show("支付金额小于0！");
                return false;
            }
            else
            {
                return true;
            }
        }

        private void finish(ShoppingCart shoppingCart, Guid orderId)
        {
            // The order is read back by id, printed and shown in a modal dialog before the cart is
            // cleared.
            OrderDetail orderInfo = OrderManage.GetOrderDetail(orderId);
            PrintHelper.PrintLocal(orderInfo, true);
            (new OrderInfoDialog(orderInfo, null)).ShowDialog();

            shoppingCart.Clear();
            // Moves to the first cart that still has items: after paying cart 2 with cart 1 empty
            // and cart 3 filled, index 2 is selected and that selection rebinds the page. With
            // every cart empty the page returns to its parent.
            for (int i = 0; i < App.shoppingCarts.Length; i++)
            {
                if (App.shoppingCarts[i].Items.Count > 0)
                {
                    tabControl.SelectedIndex = i;
                    return;
                }
            }

            Back(null, null);
        }

        private async Task<bool> checkHorseCoach(OrderDetail orderInfo)
        {
            // Only horse and coach projects flagged online need slots locked; their date and
            // timeId must hold values, since .Value throws otherwise and the catch below turns
            // that into a failed payment.
            var lessonItems = orderInfo.projects.Where(p => (p.type == ProjectTypes.Horse || p.type == ProjectTypes.Coach) && p.online).ToArray();

            // No lessons means nothing to lock and no network call.
            if (lessonItems.Length == 0)
                return true;

            try
            {
                App.mainWindow.LoadingShow("提交中");
                // Locks each lesson's slot under the order number as a scheduled use by the
                // current admin user; the payment handlers pass the same order to
                // OrderManage.TimesUsed_Unlock when a later step fails.
                CallResult result = await App.admin.TimesUsed_Lock(orderInfo.orderNO, lessonItems.Select(p => new Times_Used
                {
                    userid = App.admin.userId,
                    objectid = p.projectId,
                    typeid = (int)p.type,
                    date = p.date.Value,
                    timeid = p.timeId.Value,
                    usedType = (int)Times_Used.UsedType.SCHEDULED
                }).ToArray());

                // A status of 0 or below counts as failure, and the caller then skips payment
                // without a message from here.
                return result.status > 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            finally
            {
                // Hides the loading overlay on every exit path, success or exception.
                App.mainWindow.LoadingHide();
            }
        }

        private async void CashPay_Click(object sender, RoutedEventArgs e)
        {
            var shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            if (!vertify(shoppingCart))
                return;

            // The cash drawer is opened before the amount dialog is shown.
            PrintHelper.OpenCash();
            var cashPayDialog = new CashPayDialog(shoppingCart.totalIncome);
            // The order is created only after the cash dialog is accepted, so cancelling leaves no
            // order behind.
            if (cashPayDialog.ShowDialog() == true)
            {
                var orderInfo = shoppingCart.CreateOrder(App.admin);
                if (await checkHorseCoach(orderInfo))
                {
                    // Records the cash received and the change from the dialog alongside the
                    // order's payAmount.
                    OrderManage.PayComplete(App.admin, orderInfo.orderId, orderInfo.payAmount, PayID.Cash, DateTime.Now, cashPayDialog.income, cashPayDialog.change, 0, "", null);
                    finish(shoppingCart, orderInfo.orderId);
                }
            }
        }

        private async void Member_Click(object sender, RoutedEventArgs e)
        {
            var shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            if (!vertify(shoppingCart))
                return;

            // totalMemberIncome is the part payable from stored value; when it is 0 there is
            // nothing to charge that way.
            if (shoppingCart.totalMemberIncome == 0)
            {
                MessageDialog.Show("储值支付", "当前购物车没有可用储值支付的项目！");
                return;
            }

            // Whatever stored value cannot cover is paid by a second method: with totalIncome 300
            // and totalMemberIncome 200, remainPay is 100.
            decimal remainPay = shoppingCart.totalIncome - shoppingCart.totalMemberIncome;

            var memberPayDialog = new MemberPayDialog(shoppingCart.totalMemberIncome, remainPay);
            if (memberPayDialog.ShowDialog() == true)
            {
                App.mainWindow.LoadingShow("支付中..");
                var orderInfo = shoppingCart.CreateOrder(App.admin);
                if (await checkHorseCoach(orderInfo))
                {
                    MemberpayResult memberpayResult;

                    try//扣费
                    {
                        // Charges only the stored-value part, passing memberPayDialog.Value with
                        // the order number; the remainder is handled after this succeeds.
                        memberpayResult = await App.admin.MemberpayAsync(orderInfo.orderNO, memberPayDialog.Value, shoppingCart.totalMemberIncome);


                        App.mainWindow.LoadingHide();

                        OrderManage.PayComplete(App.admin, orderInfo.orderId, shoppingCart.totalMemberIncome, PayID.RaceMember, DateTime.Parse(memberpayResult.gmtPayment), 0, 0, 0, "", memberpayResult.trade_no);//付款记录

                    }
                    catch (System.Net.WebException)
                    {
                        App.mainWindow.LoadingHide();
                        MessageBox.Show("网络原因，支付失败！", "支付失败");
                        return;
                    }
                    catch (KnightNotLoginException)
                    {
                        App.mainWindow.LoadingHide();
                        // A logged-out session sends the app back to its login state through
                        // App.Unlogin.
                        App.Unlogin();
                        return;
                    }
                    catch (KnightUserBalanceNotEnoughException ex)
                    {
                        // Insufficient balance releases the locked slots and passes the
                        // exception's member data to PayFailureDialog.
                        OrderManage.TimesUsed_Unlock(App.admin, orderInfo);
                        App.mainWindow.LoadingHide();

                        PayFailureDialog dialog = new PayFailureDialog(this, ex.Message, ex.raceMember);
                        dialog.ShowDialog();
                        return;

                    }
                    catch (Exception ex)
                    {
                        // The general handler comes last because C# requires more specific
                        // exception types to be caught first.
                        OrderManage.TimesUsed_Unlock(App.admin, orderInfo);
                        App.mainWindow.LoadingHide();

                        PayFailureDialog dialog = new PayFailureDialog(this, ex.Message, null);
                        dialog.ShowDialog();
                        return;

                    }


                    // Stored value covered everything, so the order is complete.
                    if (remainPay == 0)
                    {
                        PaySuccessedDialog dialog = new PaySuccessedDialog(orderInfo.payAmount, memberpayResult.raceMember);    //支付成功界面
                        dialog.ShowDialog();
                        finish(shoppingCart, orderInfo.orderId);
                    }
                    else
                    {
                        // PaySuccessedDialog2 calls this callback with itself and the chosen
                        // method for the remaining amount; true means the remainder was paid and
                        // recorded. Each branch hides the dialog with Opacity 0 while its own
                        // dialog is open and restores it afterwards.
                        PaySuccessedDialog2 dialog = new PaySuccessedDialog2(shoppingCart.totalMemberIncome, remainPay, memberpayResult.raceMember, (self, payId) =>
                        {
                            switch (payId)
                            {
                                case PayID.Cash:
                                    {
                                        self.Opacity = 0;

                                        PrintHelper.OpenCash();
                                        CashPayDialog dialog2 = new CashPayDialog(remainPay);
                                        bool? cashResult = dialog2.ShowDialog();
                                        self.Opacity = 1;
                                        if (cashResult == true)
                                        {
                                            OrderManage.PayComplete(App.admin, orderInfo.orderId, remainPay, PayID.Cash, DateTime.Now, dialog2.income, dialog2.change, 0, "", null);//付款记录
                                            return true;
                                        }
                                        break;
                                    }

                                case PayID.Alipay:
                                    {
                                        self.Opacity = 0;

                                        AliPayDialog aliPayDialog = new AliPayDialog();
                                        bool? aliResult = aliPayDialog.ShowDialog();
                                        self.Opacity = 1;
                                        if (aliResult == true)
                                        {
                                            try
                                            {
                                                // .Result waits synchronously inside the callback,
                                                // so failures arrive wrapped in an
                                                // AggregateException and its inner message is shown.
                                                var payResult = App.admin.AlipayAsync(orderInfo.orderNO, aliPayDialog.Value, remainPay, OrderManage.GetGoodsDetail(orderInfo.orderId)).Result;
                                                OrderManage.PayComplete(App.admin, orderInfo.orderId, remainPay, PayID.Alipay, DateTime.Parse(payResult.gmtPayment), 0, 0, 0, "", payResult.trade_no);//付款记录
                                                return true;
                                            }
                                            catch (AggregateException aggregateException)
                                            {
                                                MessageBox.Show(aggregateException.InnerException.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                        }
                                        break;
                                    }

                                case PayID.Tenpay:
                                    {
                                        self.Opacity = 0;

                                        WeixinDialog weixinDialog = new WeixinDialog();
                                        bool? weixinResult = weixinDialog.ShowDialog();
                                        self.Opacity = 1;
                                        if (weixinResult == true)
                                        {
                                            try
                                            {
                                                var payResult = App.admin.TenpayAsync(orderInfo.orderNO, weixinDialog.Value, remainPay).Result;
                                                // The payment time is parsed with the fixed pattern
                                                // yyyyMMddHHmmss, fourteen digits with no
                                                // separators.
                                                OrderManage.PayComplete(App.admin, orderInfo.orderId, remainPay, PayID.Tenpay, DateTime.ParseExact(payResult.gmtPayment, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture), 0, 0, 0, "", payResult.trade_no);//付款记录
                                                return true;
                                            }
                                            catch (AggregateException aggregateException)
                                            {
                                                MessageBox.Show(aggregateException.InnerException.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                                                return false;
                                            }
                                        }
                                        break;
                                    }
                            }
                            // Returns false for a cancelled sub-dialog or any method not handled
                            // above.
                            return false;
                        });

                        // True means the remainder was paid, so the order finishes; any other
                        // result refunds the stored-value part.
                        if (dialog.ShowDialog() == true)
                        {
                            finish(shoppingCart, orderInfo.orderId);
                        }
                        else//退款
                        {
                            App.mainWindow.LoadingShow("退款中");
                            try
                            {
                                // Refunds exactly totalMemberIncome against the stored-value trade
                                // number; on success the slots are released and the order is
                                // marked refunded for the stored-value payment.
                                bool isOk = await App.admin.RefundOrder(memberpayResult.trade_no, shoppingCart.totalMemberIncome, "");
                                App.mainWindow.LoadingHide();
                                if (isOk)
                                {
                                    OrderManage.TimesUsed_Unlock(App.admin, orderInfo);
                                    OrderManage.Refund(orderInfo.orderId, PayID.RaceMember, App.admin);
                                }
                                else
                                    MessageBox.Show("储值支付部分退款失败！", "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            catch (Exception ex)
                            {
                                App.mainWindow.LoadingHide();
                                MessageBox.Show(ex.Message, "退款失败", MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }

                        dialog = null;
                    }


                }
            }
        }

        private async void Alipay_Click(object sender, RoutedEventArgs e)
        {
            ShoppingCart shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            if (!vertify(shoppingCart))
                return;
            var aliPayDialog = new AliPayDialog();
            if (aliPayDialog.ShowDialog() == true)
            {
                App.mainWindow.LoadingShow("支付中..");
                var orderInfo = shoppingCart.CreateOrder(App.admin);
                if (await checkHorseCoach(orderInfo))
                {

                    try
                    {

                        // The whole payAmount goes through Alipay together with the order's goods
                        // detail from OrderManage.GetGoodsDetail.
                        var payResult = await App.admin.AlipayAsync(orderInfo.orderNO, aliPayDialog.Value, orderInfo.payAmount, OrderManage.GetGoodsDetail(orderInfo.orderId));

                        App.mainWindow.LoadingHide();

                        DateTime gmtPayment;
                        // A missing or unparseable gmtPayment falls back to the local time instead
                        // of failing the payment.
                        if (string.IsNullOrEmpty(payResult.gmtPayment) || !DateTime.TryParse(payResult.gmtPayment, out gmtPayment))
                            gmtPayment = DateTime.Now;

                        OrderManage.PayComplete(App.admin, orderInfo.orderId, orderInfo.payAmount, PayID.Alipay, gmtPayment, 0, 0, 0, "", payResult.trade_no);

                        finish(shoppingCart, orderInfo.orderId);//清空购物车

                    }
                    catch (System.Net.WebException)
                    {
                        App.mainWindow.LoadingHide();
                        MessageBox.Show("网络原因，支付失败！", "支付失败");
                    }
                    catch (KnightNotLoginException)
                    {
                        App.mainWindow.LoadingHide();
                        App.Unlogin();
                    }
                    catch (Exception ex)
                    {
                        // Other failures release the locked slots before the error is shown.
                        OrderManage.TimesUsed_Unlock(App.admin, orderInfo);
                        App.mainWindow.LoadingHide();

                        MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
            }
        }

        private async void Wechatpay_Click(object sender, RoutedEventArgs e)
        {
            ShoppingCart shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            if (!vertify(shoppingCart))
                return;
            var weixinDialog = new WeixinDialog();
            if (weixinDialog.ShowDialog() == true)
            {
                App.mainWindow.LoadingShow("支付中..");
                var orderInfo = shoppingCart.CreateOrder(App.admin);
                if (await checkHorseCoach(orderInfo))
                {

                    try
                    {

                        var payResult = await App.admin.TenpayAsync(orderInfo.orderNO, weixinDialog.Value, orderInfo.payAmount);

                        App.mainWindow.LoadingHide();

                        // The time is parsed with the fixed pattern yyyyMMddHHmmss; a value in
                        // another format throws and is handled by the general catch below.
                        OrderManage.PayComplete(App.admin, orderInfo.orderId, orderInfo.payAmount, PayID.Tenpay, DateTime.ParseExact(payResult.gmtPayment, "yyyyMMddHHmmss", System.Globalization.CultureInfo.CurrentCulture), 0, 0, 0, "", payResult.trade_no);//付款记录

                        finish(shoppingCart, orderInfo.orderId);//清空购物车

                    }
                    catch (System.Net.WebException)
                    {
                        App.mainWindow.LoadingHide();
                        MessageBox.Show("网络原因，支付失败！", "支付失败");
                    }
                    catch (KnightNotLoginException)
                    {
                        App.mainWindow.LoadingHide();
                        App.Unlogin();
                    }
                    catch (Exception ex)
                    {
                        // Other failures release the locked slots before the error is shown.
                        OrderManage.TimesUsed_Unlock(App.admin, orderInfo);
                        App.mainWindow.LoadingHide();

                        MessageBox.Show(ex.Message, "支付失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    }

                }
            }
        }

        private async void btnOtherPay_Click(object sender, RoutedEventArgs e)
        {
            ShoppingCart shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            if (!vertify(shoppingCart))
                return;
            var checkOtherChannelDialog = new CheckOtherChannelDialog();
            // && short-circuits, so the confirmation, with the channel name and the total
            // formatted N2 (128.5 shows as 128.50), appears only after a channel is chosen.
            if (checkOtherChannelDialog.ShowDialog() == true &&
                    MessageConfirmDialog.Show("其他渠道支付",string.Format("确认收到用户使用“{0}”支付方式的{1:N2}元吗？",checkOtherChannelDialog.Value.name,shoppingCart.totalIncome)) == true)
            {
                var orderInfo = shoppingCart.CreateOrder(App.admin);
                if (await checkHorseCoach(orderInfo))
                {
                    // Records the chosen channel's id and name; there is no cash received or
                    // change here.
                    OrderManage.PayComplete(App.admin, orderInfo.orderId, orderInfo.payAmount, PayID.Other, DateTime.Now, 0, 0, checkOtherChannelDialog.Value.id, checkOtherChannelDialog.Value.name, null);//付款记录

                    finish(shoppingCart, orderInfo.orderId);//清空购物车
                }
            }
        }
        #endregion

        #region 审核方法
        private void btnSubmit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Drops any pending keypad input before the cart goes to audit.
            Number_Click(numKeyboard.btnCancel, null);
            var shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];

            App.mainWindow.LoadingShow("提交中");

            // SubmitAudit reports through callbacks: the first hides the overlay and shows
            // result.message when status is 0 or less, the second hides it and calls App.Unlogin.
            // The loading overlay stays up until one of them runs.
            shoppingCart.SubmitAudit(App.admin, result =>
            {
                App.mainWindow.LoadingHide();
                if (result.status <= 0)
                    MessageBox.Show(result.message, "提交审核失败", MessageBoxButton.OK, MessageBoxImage.Stop);
            },
            () =>
            {
                App.mainWindow.LoadingHide();
                App.Unlogin();
            });
        }

        private void btnRevoke_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Number_Click(numKeyboard.btnCancel, null);
            var shoppingCart = App.shoppingCarts[tabControl.SelectedIndex];
            // Withdraws the selected cart's audit request after pending keypad input is dropped.
            shoppingCart.RevokeAudit();
        }


        #endregion

    }
}
