/*
 * Runs the ordering page: the constructor turns the category tree from OrderManage into bound
 * category and node lists, and clicking a category fills the node list. Clicking a node either
 * opens a popup of its children or puts a project into a shopping cart. The three tabs are bound
 * to App.shoppingCarts in order, and the selected tab index picks the cart that every add, remove
 * and clear works on. The coach/horse grid builds one cell per time slot for each project and
 * marks a cell checked when any cart holds that slot. Clicks on a cell go through CartAdd and
 * CartRemove, and the parameterless BindCoachHorse re-syncs the checks after other cart edits.
 * Loaded watches each tab's icon visibility so review results are animated and announced, and
 * Unloaded removes those watchers.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using DAL;
using DAL.Model;
using SoltaTix.Controls;
using SoltaTix.Dialog;
using System.Printing;
using System.Windows.Controls.Primitives;
using System.ComponentModel;

namespace SoltaTix.Pages {
    /// <summary>
    /// AddOrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddOrderPage : Page {

        #region 类成员
        /// <summary>
        /// Children of the currently checked category. Category_Click clears and refills it, and
        /// ProjectNode shows it.
        /// </summary>
        private readonly ObservableCollection<NodeItem> projectList = new ObservableCollection<NodeItem>();
        /// <summary>
        /// Filled once in the constructor and shown by CategoryNode; each entry keeps its own
        /// checked flag.
        /// </summary>
        private readonly ObservableCollection<CategoryItem> categoryList = new ObservableCollection<CategoryItem>();
        /// <summary>
        /// Built by loadStoryBoard; beginAnimation and stopAnimation dereference it, so
        /// loadStoryBoard has to run first.
        /// </summary>
        private Storyboard targetStoryboard;
        /// <summary>
        /// Set only at the end of Loaded, so tabControl_SelectionChanged shows review messages only
        /// once the page has loaded.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// One icon per tab, in tab order, so an icon's position matches the cart index it reports
        /// on.
        /// </summary>
        private GifImage[] images;
        /// <summary>
        /// Kept in a field so Unloaded passes RemoveValueChanged the same delegate instance that
        /// Loaded added; a new lambda would not match.
        /// </summary>
        private readonly EventHandler remindChanged;

        /// <summary>
        /// Cycled by position in Category_Click: node i gets colors[i % 8], so the tenth node (i =
        /// 9) gets colors[1].
        /// </summary>
        private static readonly SolidColorBrush[] colors = new SolidColorBrush[]{
            new SolidColorBrush(Color.FromRgb(25, 139, 210)),
            new SolidColorBrush(Color.FromRgb(21, 160, 137)),
            new SolidColorBrush(Color.FromRgb(252, 152, 28)),
            new SolidColorBrush(Color.FromRgb(196, 44, 20)),
            new SolidColorBrush(Color.FromRgb(61, 54, 222)),
            new SolidColorBrush(Color.FromRgb(197, 44, 20)),
            new SolidColorBrush(Color.FromRgb(35, 152, 221)),
            new SolidColorBrush(Color.FromRgb(23, 175, 150))
        };

        /// <summary>
        /// Looked up once in the constructor; projects get ProjectButtonStyle and every other node
        /// gets NodeButtonStyle.
        /// </summary>
        private readonly Style ProjectButtonStyle;
        private readonly Style NodeButtonStyle;

        /// <summary>
        /// Row backgrounds alternate by projectIndex % 2 in BindCoachHorse: rows 0, 2, 4 take the
        /// first brush.
        /// </summary>
        private static readonly SolidColorBrush[] CoachHorseItemColors = new SolidColorBrush[]{
                       new SolidColorBrush(Color.FromRgb(189,210,239)),
                       new SolidColorBrush(Color.FromRgb(195,215,240))
        };
        /// <summary>
        /// Cell backgrounds use the same parity as their row, so a row and its cells change shade
        /// together.
        /// </summary>
        private static readonly SolidColorBrush[] CoachHorsePriceItemColors = new SolidColorBrush[]{
                       new SolidColorBrush(Color.FromRgb(243,246,251)),
                       new SolidColorBrush(Colors.White)
        };
        #endregion

        #region 初始化
        public AddOrderPage() {
            InitializeComponent();
            ProjectButtonStyle = this.FindResource("ProjectButtonStyle") as Style;
            NodeButtonStyle = this.FindResource("NodeButtonStyle") as Style;

            // Each category becomes a CategoryItem whose children are wrapped in NodeItem.
            // isProject and the style test the exact runtime type, so a subclass of Project counts
            // as a plain node.
            foreach (var p in DAL.OrderManage.GetAllNodes().Select(p => {
                return new CategoryItem {
                    id = p.id,
                    name = p.name,
                    subNodes = p.subNodes.Select(n => {
                        var node = new NodeItem();
                        node.data = n;
                        node.style = n.GetType() == typeof(DAL.Model.Project) ? ProjectButtonStyle : NodeButtonStyle;
                        node.isProject = n.GetType() == typeof(DAL.Model.Project);
                        return node;
                    }).ToList(),
                    online = false
                };
            }).ToArray())
                categoryList.Add(p);

            // Tab index doubles as cart index everywhere in this page, so tab order must match the
            // cart order.
            tabItem1.DataContext = App.shoppingCarts[0];
            tabItem2.DataContext = App.shoppingCarts[1];
            tabItem3.DataContext = App.shoppingCarts[2];
            CategoryNode.ItemsSource = categoryList;
            ProjectNode.ItemsSource = projectList;
            this.Loaded += AddOrderPage_Loaded;
            this.Unloaded += AddOrderPage_Unloaded;
            // Any visibility change on a watched icon re-runs remind for that icon.
            remindChanged = (o, arg) => remind(o as GifImage);
        }

        private async void AddOrderPage_Loaded(object sender, RoutedEventArgs e) {
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Image));
            // Takes the third child of the panel at the root of each tab's visuals. This depends
            // on the tab layout and needs the visual tree, which exists by the time Loaded fires.
            images = new GifImage[] {
                ((VisualTreeHelper.GetChild(tabItem1, 0) as Panel).Children[2] as GifImage),
                ((VisualTreeHelper.GetChild(tabItem2, 0) as Panel).Children[2] as GifImage),
                ((VisualTreeHelper.GetChild(tabItem3, 0) as Panel).Children[2] as GifImage),
            };
            foreach (var image in images) {
                // Each icon loads its own stream of the same GIF. Calling remind at once lets an
                // icon that is already visible start animating without waiting for a change.
                image.setImage(Application.GetResourceStream(new Uri("/Resources/NewIcon.gif", UriKind.Relative)).Stream);
                dpd.AddValueChanged(image, remindChanged);
                remind(image);
            }
            loaded = true;

            // Every visit starts on the node panel.
            panelNode.Visibility = Visibility.Visible;
            panelChoose.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Loaded watches the icons again on every visit, so the watchers are dropped here; kept,
        /// they would pile up and the static descriptor would hold the page after its window closes.
        /// </summary>
        private void AddOrderPage_Unloaded(object sender, RoutedEventArgs e) {
            // The descriptor for the same property and type as in Loaded, so the removals pair
            // with the earlier additions.
            var dpd = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(UIElement.VisibilityProperty, typeof(Image));
            foreach (var image in images)
                dpd.RemoveValueChanged(image, remindChanged);
        }

        /// <summary>
        /// 提醒
        /// </summary>
        /// <param name="img"></param>
        void remind(GifImage img) {
            //当前对象不在当前页面时不进行初始化
            // ReSharper disable once PossiblyMistakenUseOfParamsMethod
            if (App.mainWindow.FrameBox.Content != this) return;

            // A visible icon means its cart has a result. Every visible icon animates, but the
            // message appears only when the icon's Tag equals the selected tab, e.g. Tag 1 with
            // the second tab selected. Clearing newRemind stops tabControl_SelectionChanged from
            // showing it again.
            if (img.Visibility == Visibility.Visible) {
                img.StartAnimate();
                if (Convert.ToInt32(img.Tag) == tabControl.SelectedIndex) {
                    var cart = App.shoppingCarts[tabControl.SelectedIndex];
                    MessageDialog.Show("新消息", string.Format("你提交的购物车{0}的折扣申请已经审核，\r\n审核结果：{1}", tabControl.SelectedIndex + 1, ShoppingCart.auditStatusName[cart.auditStatus]));
                    cart.newRemind = false;
                }
            }
            else img.StopAnimate();
        }

        /// <summary>
        /// Slides the panel's RenderTransform.X from one value to another over 0.8 s, slowing down
        /// through the last 80% and holding the end value. The panel needs a RenderTransform with
        /// an X property for the path to resolve.
        /// </summary>
        private void beginStoryboard(double from, double to, Panel target) {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation animation = new DoubleAnimation();
            animation.From = from;
            animation.To = to;
            animation.Duration = new Duration(System.TimeSpan.FromSeconds(0.8));
            animation.FillBehavior = FillBehavior.HoldEnd;
            animation.DecelerationRatio = 0.8;
            Storyboard.SetTarget(animation, target);
            Storyboard.SetTargetProperty(animation, new PropertyPath("RenderTransform.X"));
            storyboard.Children.Add(animation);
            storyboard.Begin(target);
        }
        #endregion

        #region 大类按钮
        private void Category_Click(object sender, RoutedEventArgs e) {
            // Unchecks every category first so that only the clicked one stays checked.
            foreach (CategoryItem item in CategoryNode.ItemsSource) item.isCheck = false;
            var category = (sender as FrameworkElement).DataContext as CategoryItem;
            category.isCheck = true;

            projectList.Clear();
            var count = category.subNodes.Count;
            for (int i = 0; i < count; i++) {
                var node = category.subNodes[i];
                // Z order falls with position, so the first node sits on top; three nodes get 3, 2
                // and 1.
                node.zIndex = count - i;
                node.color = colors[i % colors.Length];
                projectList.Add(node);
            }

            panelNode.Visibility = System.Windows.Visibility.Visible;
            panelChoose.Visibility = Visibility.Hidden;
        }
        #endregion

        #region 小类按钮
        private void Button_Click(object sender, RoutedEventArgs e) {
            NodeItem node = (sender as FrameworkElement).DataContext as NodeItem;
            // A node that is not a project opens a popup of its own children next to the clicked
            // button; a project is bought directly.
            if (node.isProject == false) {
                //弹出二级菜单
                currentPopup.PlacementTarget = sender as FrameworkElement;
                currentPopup_Items.ItemsSource = node.data.subNodes;
                currentPopup.IsOpen = true;
            }
            else {
                var project = node.data as DAL.Model.Project;
                Buy(project);
            }
        }

        private void DropdownItem_Click(object sender, RoutedEventArgs e) {
            currentPopup.IsOpen = false;
            DAL.Model.Project project = (sender as FrameworkElement).DataContext as DAL.Model.Project;
            Buy(project);
        }

        /// <summary>
        /// 购买项目
        /// </summary>
        /// <param name="project"></param>
        private async void Buy(Project project) {
            // Only appointment projects go into the cart, and other types are ignored. The label
            // is the name alone, or parent and name joined as "A-B" when a parent name exists.
            if (project.type == ProjectTypes.AppointmentProject) {
                App.shoppingCarts[tabControl.SelectedIndex].AddItem(project, string.IsNullOrEmpty(project.parentName) ? project.name : project.parentName + "-" + project.name);
            }
        }

        /// <summary>
        /// 教练
        /// </summary>
        /// <param name="data"></param>
        private void BindCoachHorse(HorseCoachProjectResult data) {
            //设置左侧表单头部
            itemsTimes.ItemsSource = data.times.timeids.Select(p => new { time = p.ToString() });
            // One row per project and one cell per entry of data.times.timeids, so cells line up
            // with the header row set just above.
            var itemsSource = new ObservableCollection<CoachHorseItem>();
            //遍历项目
            int projectIndex = 0;
            foreach (var project in data.projects) {
                //转换时间/价格表
                var prices = project.timePrices.Select(p => new { timeIds = p.timeids.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(t => int.Parse(t)), price = p.price });
                var useTimes = project.usedTimes.Select(p => new { timeid = p.timeid, headurl = p.headurl });
                // Every cell starts at the project's realPrice; the loop below replaces it where a
                // price list covers that slot.
                var item = new CoachHorseItem() {
                        name = project.title,
                        gradeName = project.gradeName,
                        background = CoachHorseItemColors[projectIndex % 2],
                        prices = data.times.timeids.Select(p => new CoachHorsePriceItem() {
                            projectId = project.projectid,
                            type = project.projectType,
                            date = project.date,
                            maxBalanceRate = project.maxBalanceRate,
                            name = project.title,
                            priceId = project.id,
                            timeId=p,
                            price=project.realPrice,
                            background= CoachHorsePriceItemColors[projectIndex % 2]
                        }).ToArray()
                    };
                // Price lists are checked in order and each match overwrites the previous one, so
                // the last list containing the slot sets its price.
                foreach (var price in item.prices) {
                    //查找时间是否在价格表里面，然后设置价格，否则设置原价
                    foreach (var p in prices) {
                        if (p.timeIds.Contains(price.timeId))
                            price.price = p.price;
                    }
                    //查找是否被训练，已被训练的表格使用禁用按钮，鼠标经过显示预览图片
                    var userTime = useTimes.FirstOrDefault(p => p.timeid == price.timeId);
                    // A slot already in use is made forbidden and carries the head image URL for
                    // the preview.
                    if (userTime != null)
                        price.setForbidden(userTime.headurl);

                    //查找购物车里面是否包含此项目
                    var purchased = false;
                    // A cart item matches on id, type and timeId, and all three carts are
                    // searched, so a cell is checked even when a different tab's cart holds the
                    // slot.
                    foreach (var cart in App.shoppingCarts)//遍历所有购物车
                        if (cart.Items.Count(p => (p.project as Node).id == price.projectId && (p.project as Project).type == price.type && (p.project as Project).timeId == price.timeId)>0) {//已购买
                            purchased = true;
                            break;
                        }
                    price.isCheck = purchased;//设置已购买标志
                }
                itemsSource.Add(item);
                projectIndex++;
            }
            itemsCoachHorseItem.ItemsSource = itemsSource;
        }

        /// <summary>
        /// 加入购物车/从购物车移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnChoose_MouseDown(object sender, MouseButtonEventArgs e) {
            // Forbidden cells ignore clicks. isCheck flips only when the cart operation reports
            // success, so the cell keeps showing the real cart state.
            var item = (CoachHorsePriceItem)(sender as FrameworkElement).DataContext;
            if (item.forbidden) return;
            if (!item.isCheck) {
                if(CartAdd(item)) item.isCheck = true;
            }
            else {
                if(CartRemove(item)) item.isCheck = false;
            }
        }

        /// <summary>
        /// 加入购物车
        /// </summary>
        /// <param name="item"></param>
        private bool CartAdd(CoachHorsePriceItem item) {
            //是否已在购物车
            if (App.shoppingCarts.Sum(p => p.Items.Count(i => (i.project as Node).id == item.projectId && (i.project as Project).type == item.type && (i.project as Project).timeId == item.timeId)) > 0)
                return false;

            // The slot goes only into the selected tab's cart. The guard above returns false when
            // any cart already holds it, so this path never duplicates a slot across carts.
            var cart = App.shoppingCarts[tabControl.SelectedIndex];
            // Rebuilds a Project from the cell, marked online. The label is name plus hour, so
            // name "X" with timeId 9 gives "X-9点".
            cart.AddItem(new Project() {
                id = item.projectId,
                type = item.type,
                name = item.name,
                price = item.price,
                date = item.date,
                maxBalanceRate = item.maxBalanceRate,
                timeId = item.timeId,
                priceId = item.priceId,
                online = true,
            }, string.Format("{0}-{1}点", item.name, item.timeId));
            return true;
        }

        /// <summary>
        /// 移除购物车
        /// </summary>
        /// <param name="item"></param>
        private bool CartRemove(CoachHorsePriceItem item) {
            // Counts the matching items in every cart, locked ones included.
            int all = App.shoppingCarts.Sum(p => p.Items.Count(i => (i.project as Node).id == item.projectId && (i.project as Project).type == item.type && (i.project as Project).timeId == item.timeId));

            int newCount = 0;
            // Locked carts are skipped, and each unlocked cart is scanned repeatedly until no
            // match is left in it.
            foreach (var cart in App.shoppingCarts.Where(p => p.isLock == false)) {
                var added = cart.Items.FirstOrDefault(p => (p.project as Node).id == item.projectId && (p.project as Project).type == item.type && (p.project as Project).timeId == item.timeId);
                while (added != null) {
                    cart.RemoveItem(added);
                    added = cart.Items.FirstOrDefault(p => (p.project as Node).id == item.projectId && (p.project as Project).type == item.type && (p.project as Project).timeId == item.timeId);
                    newCount++;
                }
            }
            // True only when every match was removed. For example, one match in a locked cart
            // gives all = 1 and newCount = 0, so the call returns false and the cell stays
            // checked.
            return (newCount == all);
        }

        /// <summary>
        /// 更新教练/骑马的选择状态
        /// </summary>
        private void BindCoachHorse() {
            // Works from the grid that the data overload built, so that overload must have set
            // ItemsSource first. It only recomputes isCheck and keeps prices and forbidden states.
            foreach (CoachHorseItem item in itemsCoachHorseItem.ItemsSource) {
                foreach (var price in item.prices) {
                    //查找购物车里面是否包含此项目
                    var purchased = false;
                    foreach (var cart in App.shoppingCarts)//遍历所有购物车
                        if (cart.Items.Count(p => (p.project as Node).id == price.projectId && (p.project as Project).type == price.type && (p.project as Project).timeId == price.timeId) > 0) {//已购买
                            purchased = true;
                            break;
                        }
                    price.isCheck = purchased;//设置已购买标志
                }
            }
        }
        #endregion

        #region 购物车
        /// <summary>
        /// 从购物车移除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CartItemRemove(object sender, MouseButtonEventArgs e) {
            var item = (sender as FrameworkElement).DataContext as CartItem;
            // Removes the item from the selected tab's cart, then refreshes the grid checks only
            // while the grid panel is showing.
            App.shoppingCarts[tabControl.SelectedIndex].RemoveItem(item);
            if (panelChoose.Visibility == Visibility.Visible) {
                BindCoachHorse();
            }
        }


        /// <summary>
        /// 清空购物车
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearCart(object sender, MouseButtonEventArgs e) {
            // Empties only the selected tab's cart, with the same conditional refresh of the grid.
            App.shoppingCarts[tabControl.SelectedIndex].Clear();
            if (panelChoose.Visibility == Visibility.Visible) {
                BindCoachHorse();
            }
        }

        /// <summary>
        /// Reading or setting this also picks the cart, because the tab index indexes
        /// App.shoppingCarts.
        /// </summary>
        public int SelectIndex {
            get { return tabControl.SelectedIndex; }
            set { tabControl.SelectedIndex = value; }
        }

        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var cart = App.shoppingCarts[tabControl.SelectedIndex];
            // The cart panel always shows the cart of the selected tab.
            shoppingCartPanel.DataContext = cart;
            // Shows a pending review result once, then clears newRemind so neither this handler
            // nor remind repeats it.
            if (loaded && cart.newRemind) {
                MessageDialog.Show("新消息", string.Format("你提交的购物车{0}的折扣申请已经审核，\r\n审核结果：{1}", tabControl.SelectedIndex + 1, ShoppingCart.auditStatusName[cart.auditStatus]));
                cart.newRemind = false;
            }
        }
        #endregion

        /// <summary>
        /// 子类菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BuySubitem(object sender, RoutedEventArgs e) {
        }

        private void Back(object sender, MouseButtonEventArgs e) {
            panelNode.Visibility = System.Windows.Visibility.Visible;
            panelChoose.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 结算按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Caculate(object sender, RoutedEventArgs e) {
            // Hands this page instance to the cashier page.
            App.mainWindow.navigate(new AddOrderCashierPage(this));
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e) {
            Image comp = (Image)sender;
            // Tag holds the text shown with the preview, and Source must be a BitmapImage or the
            // cast throws.
            ImageShowDialog.Show(comp.Tag.ToString(), (BitmapImage)comp.Source);
        }

        private void loadStoryBoard() {
            // Builds a two-second background pulse from transparent to blue that repeats until
            // stopped. The animation has no target of its own, so Begin applies it to whichever
            // tab is passed.
            targetStoryboard = new Storyboard();

            ColorAnimation colorA = new ColorAnimation();
            colorA.Duration = System.TimeSpan.FromSeconds(2);
            colorA.RepeatBehavior = RepeatBehavior.Forever;
            colorA.From = Colors.Transparent;
            colorA.To = (Color)ColorConverter.ConvertFromString("#0993fe");
            Storyboard.SetTargetProperty(colorA, new PropertyPath("Background.Color"));

            targetStoryboard.Children.Add(colorA);
        }

        private void beginAnimation(TabItem tabItem) {
            // Begins the storyboard as controllable, which Stop needs in order to act on it for
            // that tab.
            targetStoryboard.Begin(tabItem, true);
        }

        private void stopAnimation(TabItem tabItem) {
            targetStoryboard.Stop(tabItem);
        }

        private void Canvas_MouseDown(object sender, MouseButtonEventArgs e) {
            // A click on an image is left alone, so image clicks do not toggle the checkbox.
            if (e.OriginalSource is Image) return;
            // Expects a checkbox as the fifth child. If that child is not a CheckBox the cast
            // gives null and the click does nothing.
            var checkBox = ((sender as Panel).Children[4] as CheckBox);
            if (checkBox != null) checkBox.IsChecked = !checkBox.IsChecked;
        }

        /// <summary>
        /// 单击选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            // A click on an image is left alone here too. Any other click flips the row's check,
            // and rows whose data is not a ProjectItemInfo are ignored.
            if (e.OriginalSource is Image) return;
            ProjectItemInfo p = (sender as FrameworkElement).DataContext as ProjectItemInfo;
            if (p != null) p.isCheck = !(p.isCheck);
        }
    }
}
