/*
 * Reads a digit string from an on-screen keypad or the keyboard and hands it to the caller through
 * Value. Keypad buttons share Number_Click, which switches on each button's Tag, and Enter in the
 * box is routed through the same confirm path. The box gets focus once the window has loaded, so
 * typing goes straight into it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// AliPayDialog.xaml 的交互逻辑
    /// </summary>
    public partial class AliPayDialog : BaseDialog
    {
        private const string number = "00123456789";
        public AliPayDialog()
        {
            InitializeComponent();
            // Focusing waits for Loaded, when the window's controls are shown and can take
            // keyboard focus.
            Loaded += new RoutedEventHandler(AliPayDialog_Loaded);
        }
        void AliPayDialog_Loaded(object sender, RoutedEventArgs e)
        {
            txtValue.Focus();
        }

        /// <summary>
        /// Returns the box's current content with no check beyond what Confirm already did.
        /// </summary>
        public string Value
        {
            get
            {
                return txtValue.Text;
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void txtValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return) Number_Click(numKeyboard.btnConfirm, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            switch (btn.Tag.ToString())
            {
                case "Number":
                    string digit = btn.Content.ToString();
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
                    // Unlike AddUserDialog, there is no length check here, so any non-empty digit
                    // string confirms.
                    if (txtValue.Text == "")
                        return;
                    DialogResult = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rejects typed characters that are not in number, matching the keypad's filter.
        /// </summary>
        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (!number.Contains(e.Text))
                e.Handled = true;
        }
    }
}
