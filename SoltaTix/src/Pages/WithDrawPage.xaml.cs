/*
 * Shows the account balance and a paged list of withdrawal applications, and lets the user submit
 * a new withdrawal amount. On load, LoadBalance fetches the balance, and only when one arrives
 * does BindList fetch the first page of ten applications. A "more" control carries the next page
 * number in its Tag. The amount box is filtered keystroke by keystroke with the same pattern and
 * balance bound that vertify uses to enable the submit button. A successful submission reloads the
 * balance and, through it, the list from page one.
 */
using DAL.Model;
using SoltaTix.Dialog;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace SoltaTix.Pages
{
    /// <summary>
    /// Interaction logic for WithDrawPage.xaml
    /// </summary>
    public partial class WithDrawPage : Page
    {
        /// <summary>
        /// Accepts a whole number with no leading zero, or a single 0, optionally followed by a dot
        /// and at most two digits: "0.5", "12." and "12.34" match, while "012" and "1.234" do not.
        /// Allowing a trailing dot lets the user type through "12." on the way to "12.3".
        /// </summary>
        Regex rx = new Regex(@"^([1-9]\d*|0)(\.\d{0,2})?$");
        /// <summary>
        /// Both arrays are indexed by the same server status code, so one index gives a row's text
        /// and colour; the last two statuses share a colour.
        /// </summary>
        private static readonly string[] statusName = new string[]{"审核中","通过","拒绝申请","取消申请"};
        private static readonly SolidColorBrush[] statusColor = new SolidColorBrush[]
        {
            new SolidColorBrush(Color.FromRgb(0x88,0x88,0x88)),
            new SolidColorBrush(Color.FromRgb(57,162,250)),
            new SolidColorBrush(Color.FromRgb(253,134,100)),
            new SolidColorBrush(Color.FromRgb(253,134,100))
        };

        /// <summary>
        /// Null until a fetch returns a value. Any comparison against a null decimal? is false, so
        /// while it is null both vertify and the keystroke filter reject every amount.
        /// </summary>
        decimal? balance;
        /// <summary>
        /// Bound once in the constructor; BindList clears or appends to this same collection rather
        /// than replacing it, so the binding never needs resetting.
        /// </summary>
        ObservableCollection<Item> itemSource = new ObservableCollection<Item>();

        public WithDrawPage()
        {
            InitializeComponent();
            this.Loaded += WithDrawPage_Loaded;
            txtMoney.DataContext = new Money();
            Items.ItemsSource = itemSource;
        }

        private void WithDrawPage_Loaded(object sender, RoutedEventArgs e)
        {
            // While the main window is already showing its loading overlay, this load is skipped
            // and no balance is fetched.
            if (App.mainWindow.Loading)
                return;

            LoadBalance();
        }

        void LoadBalance()
        {
            App.mainWindow.LoadingShow("加载中..");
            App.admin.GetRaceBalanceAysnc((decimal? raceBalance) =>
            {
                App.mainWindow.LoadingHide();
                // Stored even when null; in that case the list is not loaded and tbMoney keeps
                // whatever it showed before.
                balance = raceBalance;
                if (balance.HasValue)
                {
                    tbMoney.Text = balance.Value.ToString("N2");
                    BindList(1, false);
                }
            });
        }
        /// <summary>
        /// Fetches one page of ten. With more false the list is replaced; with more true the page
        /// is appended, as the "more" control does.
        /// </summary>
        void BindList(int pageIndex,bool more)
        {
            App.mainWindow.LoadingShow("加载中..");
            App.admin.WithDrawCashListAsync(pageIndex, 10, (CallMulDataResult<PresentApplicationResult> result) =>
                {
                    App.mainWindow.LoadingHide();
                    if (result != null && result.status > 0)
                    {
                        if (!more)
                            itemSource.Clear();
                        // The counter restarts on each page. Because the page size is even, a
                        // white row still follows a transparent one across page boundaries: rows
                        // 10 and 11 both start a fresh even index, but row 10 ended page 1 on an
                        // odd index.
                        int i = 0;
                        foreach(PresentApplicationResult data in result.datas)
                            itemSource.Add(new Item
                            {
                                name = data.applicantname,
                                time = data.applicantTime.ToString("yyyy.MM.dd HH:mm:ss"),
                                money = data.value.ToString("N2"),
                                status = statusName[data.status],
                                foreColor = statusColor[data.status],
                                background = i++ % 2 == 0 ? Brushes.White : Brushes.Transparent
                            });
                        // Example with totalCount 23: after page 1, 10 < 23 sets Tag to 2; after
                        // page 2, 20 < 23 sets Tag to 3; after page 3, 23 is not less than 23, so
                        // the control hides.
                        if (itemSource.Count < result.totalCount)
                        {
                            btnMore.Visibility = Visibility.Visible;
                            btnMore.Tag = pageIndex + 1;
                        }
                        else
                        {
                            btnMore.Visibility = Visibility.Collapsed;
                        }
                    }
                }, App.Unlogin);
        }

        private void btnMore_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Reads back the int that BindList stored in the Tag.
            int pageIndex = Convert.ToInt32((sender as FrameworkElement).Tag);
            BindList(pageIndex,true);
        }

        /// <summary>
        /// True only when the text matches rx, parses, and lies in the range 0 &lt; value &lt;=
        /// balance. For example, "0" fails and an amount above the balance fails.
        /// </summary>
        bool vertify(string text)
        {
            decimal value;
            if (rx.IsMatch(text) && decimal.TryParse(text, out value))
                return value <= balance && value > 0;
            return false;
        }

        private void txtMoney_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Also runs when the box is cleared after a submission, which disables the button
            // again.
            button.IsEnabled = vertify(txtMoney.Text);
        }

        private void txtMoney_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks the text as it would look after the keystroke, typed over the selection at the
            // caret, and rejects the keystroke if that fails, e.g. a third decimal digit or a leading
            // zero before another digit. Zero passes here so that "0.5" can be typed; the button
            // still needs vertify.
            TextBox box = (TextBox)sender;
            string text = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text);
            decimal value;
            e.Handled = !(rx.IsMatch(text) && decimal.TryParse(text, out value) && value <= balance);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (String.IsNullOrEmpty(txtMoney.Text) || !balance.HasValue)
                return;
            // The zero and above-balance checks are repeated here so each case gets its own
            // message instead of silently doing nothing.
            decimal money = Convert.ToDecimal(txtMoney.Text);
            if ( money <= 0)
            {
                new MessageDialog("申请提现", "提现金额不能为0！").ShowDialog();
            }
            else if (money > balance.Value)
            {
                new MessageDialog("申请提现", "提现金额超过余额！").ShowDialog();
            }
            else
            {
                MessageConfirmDialog dialog = new MessageConfirmDialog("申请提现", string.Format("确定提现{0:N2}元吗？", money));
                if (dialog.ShowDialog() == true)
                {
                    App.mainWindow.LoadingShow("提交中..");
                    // The callback clears the box and hides the overlay before looking at the
                    // result. A null result shows a network error, a positive status reloads the
                    // balance and list, and any other status shows the server's message.
                    App.admin.WithDrawCashCommitAsync(money, "", (CallResult result) =>
                    {
                        txtMoney.Text = "";
                        App.mainWindow.LoadingHide();
                        if (result == null)
                            MessageBox.Show("网络错误");
                        else if (result.status > 0)
                            LoadBalance();
                        else
                            MessageBox.Show(result.message, "发生错误", MessageBoxButton.OK, MessageBoxImage.Error);
                    }, App.Unlogin);
                }
            }
        }

        /// <summary>
        /// Serves only as the DataContext given to txtMoney in the constructor.
        /// </summary>
        private class Money
        {
            public string value { get; set; }
        }
        /// <summary>
        /// One list row. Every field is pre-formatted text or a brush, so the row template needs no
        /// converters.
        /// </summary>
        private class Item
        {
            public string name { get; set; }
            public string time { get; set; }
            public string money { get; set; }
            public SolidColorBrush background { get; set; }
            public string status { get; set; }
            public SolidColorBrush foreColor { get; set; }
        }
    }
}
