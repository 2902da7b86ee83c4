/*
 * Keypad dialog that shows a member payment and a remaining amount to two decimals and collects a
 * digits-only value. On-screen buttons all route through Number_Click by their Tag, physical
 * typing is filtered in PreviewTextInput, and Return reuses the confirm button's path. Callers
 * read Value once DialogResult is true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// Interaction logic for MemberPayDialog.xaml
    /// </summary>
    public partial class MemberPayDialog : BaseDialog
    {
        /// <summary>
        /// Allowed characters for the value. Both filters use a string Contains test, so a single
        /// digit passes and characters such as letters or '.' are rejected.
        /// </summary>
        const string number = "00123456789";
        public MemberPayDialog(decimal memberPay, decimal remainPay)
        {
            InitializeComponent();
            // Focus is set in Loaded, once the window's visual tree exists, so typing goes
            // straight into txtValue.
            Loaded += MemberPayDialog_Loaded;
            tbMemberPay.Text = memberPay.ToString("N2");
            tbRemainPay.Text = remainPay.ToString("N2");
        }

        private void MemberPayDialog_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
        }

        public string Value 
        { 
            get
            {
                return txtValue.Text;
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

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Return is treated as a press of the keypad's confirm button, so an empty value still
            // leaves the dialog open.
            if (e.Key == Key.Return)
                Number_Click(numKeyboard.btnConfirm, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;

            string digit;
            // The button's Tag picks the action. Number appends the button's digit, and Delete
            // drops the last character, doing nothing on empty text. Cancel closes with false, and
            // Confirm closes with true only when the text is non-empty. Unknown tags do nothing.
            switch (button.Tag.ToString())
            {
                case "Number":
                    digit = button.Content.ToString();
                    if (!number.Contains(digit))
                        return;
                    txtValue.Text += digit;
                    break;
                case "Delete":
                    if (txtValue.Text.Length == 0)
                        return;
                    txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    if (txtValue.Text == "")                        
                        return;
                    DialogResult = true;
                    break;
                default:
                    break;
            }
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!number.Contains(e.Text))
                e.Handled = true;
        }
    }
}
