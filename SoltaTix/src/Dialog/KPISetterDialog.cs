/*
 * Lets the user enter a monthly KPI amount and passes it to App.admin.UpdateMonthKPI. Input comes
 * from the keyboard or an on-screen keypad, and rxMoney limits it to a plain money format. Confirm
 * closes the dialog with true, or shows a message and closes with false if the update throws.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Dialog
{
    public partial class KPISetterDialog : BaseDialog
    {
        public KPISetterDialog()
        {
            InitializeComponent();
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
            // Enter is treated as a press of the keypad's Confirm button, because Number_Click
            // needs a Button with Tag "Confirm" as sender.
            if (e.Key == Key.Return) Number_Click(numKeyboard.btnConfirm, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            switch (button.Tag.ToString())
            {
                case "Number":
                    // The combined text is validated before it is accepted. For example, "12.3"
                    // plus "4" gives "12.34", which is kept. Adding "5" gives "12.345", which is
                    // rejected, and "0" then "5" would give "05", also rejected.
                    string text = txtValue.Text + button.Content.ToString();
                    if (rxMoney.IsMatch(text)) txtValue.Text = text;
                    break;
                case "Delete":
                    if (txtValue.Text.Length > 0)
                        txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    // An empty value makes Confirm do nothing, and the dialog stays open.
                    if (txtValue.Text == "") return;
                    decimal value = decimal.Parse(txtValue.Text);
                    try
                    {
                        App.admin.UpdateMonthKPI(value);
                    }
                    catch (Exception ex)
                    {
                        showMessage("错误", ex.Message);
                        // A failed update closes the dialog with false once the message box is
                        // dismissed.
                        DialogResult = false;
                        return;
                    }
                    DialogResult = true;
                    break;
            }
        }

        private void txtValue_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Only the newly typed characters are tested, not the whole box. A single digit passes
            // here, while a lone "." is blocked.
            if (!rxMoney.IsMatch(e.Text)) e.Handled = true;
        }

        private void showMessage(string title, string msg)
        {
            MessageDialog messageDialog = new MessageDialog(title, msg);
            messageDialog.ShowDialog();
        }

        /// <summary>
        /// Matches a non-negative amount without a leading zero, with at most two decimals; a
        /// trailing point such as "7." also matches.
        /// </summary>
        private Regex rxMoney = new Regex("^([1-9]\\d*|0)(\\.\\d{0,2})?$");
    }
}
