/*
 * Numeric entry dialog. Digits from an on-screen keypad or the keyboard are appended to a text
 * box, and callers read the result through Value after ShowDialog. Keypad buttons are told apart
 * by their Tag. The Enter key goes through the same handler as the keypad's confirm button.
 */
using DAL;
using SoltaTix.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// WeixinDialog.xaml 的交互逻辑
    /// </summary>
    public partial class WeixinDialog : BaseDialog
    {
        /// <summary>
        /// This is the set of allowed characters. Contains tests whether the pressed or typed text
        /// appears in it, so "7" passes and "a" is rejected.
        /// </summary>
        private const string number = "00123456789";

        public WeixinDialog()
        {
            InitializeComponent();
            this.Loaded += WeixinDialog_Loaded;
        }

        private void WeixinDialog_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
        }

        public string Value
        {
            get { return this.txtValue.Text; }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Passing the keypad's confirm button makes its Tag pick the Confirm case; the handler
            // never reads the event args, so null is passed for them.
            if (e.Key == Key.Return)
                Number_Click(this.numKeyboard.btnConfirm, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            switch (btn.Tag.ToString())
            {
                case "Number":
                    var digit = btn.Content.ToString();
                    if (!number.Contains(digit))
                        return;
                    this.txtValue.Text += digit;
                    break;
                case "Delete":
                    // The length check keeps Delete on an empty box from calling Substring with a
                    // length of -1.
                    if (this.txtValue.Text.Length > 0)
                        this.txtValue.Text = this.txtValue.Text.Substring(0, this.txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    // An empty entry keeps the dialog open, so a true result always comes with
                    // non-empty text.
                    if (this.txtValue.Text != "")
                        DialogResult = true;
                    break;
                default:
                    break;
            }
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //输入的内容包含有0-9之外的字符，就判定为非法输入
            if (!number.Contains(e.Text))
                e.Handled = true;
        }
    }
}
