/*
 * Takes cash for a fixed price: the amount tendered is built from an on-screen keypad or typed
 * keys, each edit is checked against one money pattern, and the change is shown live as the text
 * changes. Confirm closes the dialog with true only when the entered amount parses and covers the
 * price, after which the caller reads income and change.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using DAL;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// CashPayDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CashPayDialog : BaseDialog
    {
        private decimal price;
        /// <summary>
        /// Accepts a whole part with no leading zero, or a single 0, then optionally a dot and up
        /// to two decimals: "0", "12.", "12.5" and "12.50" match, while "01", "12.345" and the
        /// empty string do not.
        /// </summary>
        private Regex rxMoney = new Regex(@"^([1-9]\d*|0)(\.\d{0,2})?$");
        public CashPayDialog(decimal price)
        {
            InitializeComponent();
            this.Loaded += CashPayDialog_Loaded;
            tbPrice.Text = string.Format("{0:N2}元", price);
            this.price = price;
        }

        private void CashPayDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.txtValue.Focus();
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

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter acts as the keypad's confirm button: that button is passed as sender, so the
            // switch runs on its Tag.
            if (e.Key == Key.Return) { Number_Click(this.numKeyboard.btnConfirm, null); }
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            switch (btn.Tag.ToString())
            {
                case "Number":
                    // A digit is appended only if the result still matches, so pressing 5 on
                    // "12.34" leaves it unchanged.
                    string str = this.txtValue.Text + btn.Content.ToString();
                    if (rxMoney.IsMatch(str)) this.txtValue.Text = str;
                    break;
                case "Delete":
                    if (this.txtValue.Text.Length == 0) return;

                    this.txtValue.Text = this.txtValue.Text.Substring(0, this.txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    // Pasted text can skip the input filter, so anything off the pattern is ignored.
                    if (!rxMoney.IsMatch(this.txtValue.Text)) return;

                    decimal income = decimal.Parse(this.txtValue.Text);
                    // Too little cash leaves the dialog open: with price 25, an entry of 20 is
                    // ignored and 30 closes it.
                    if (income < price) return;

                    DialogResult = true;
                    break;
            }
        }

        public decimal income
        {
            get
            {
                return decimal.Parse(this.txtValue.Text);
            }
        }

        public decimal change
        {
            get
            {
                // With price 25 and 30 tendered, this yields 5.
                return this.income - price;
            }
        }

        private void txtValue_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only text on the money pattern is parsed; pasted text that is not hides the change.
            if (rxMoney.IsMatch(this.txtValue.Text))
            {
                this.tbReturn.Visibility = Visibility.Visible;
                decimal income = decimal.Parse(this.txtValue.Text);
                this.tbReturn.Text = income >= price ? string.Format("找零{0:N2}元", income - price) : "小于支付金额";
            }
            else
                this.tbReturn.Visibility = Visibility.Collapsed;
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The text as the keystroke leaves it, typed over the selection at the caret.
            TextBox box = (TextBox)sender;
            string str = box.Text.Remove(box.SelectionStart, box.SelectionLength).Insert(box.SelectionStart, e.Text);
            // Setting Handled drops the keystroke, so typing 5 at the end of "12.34", or any digit
            // straight after a lone leading 0, is blocked.
            e.Handled = !rxMoney.IsMatch(str);
        }
    }
}
