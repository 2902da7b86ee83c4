/*
 * Takes a code from the keyboard or the on-screen keypad and looks it up with
 * QueryReceiptInfo_DianPing. If a record comes back, this dialog closes itself and opens
 * HXCodeDetailDialog modally. A status of 204 makes that dialog start in the already-verified
 * mode. A lookup with no data shows the server message and keeps this dialog open for another try.
 * Enter and the keypad's Confirm key both run the same Confirm_Click path.
 */
using DAL;
using DAL.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace SoltaTix.Dialog
{
    /// <summary>
    /// 大众点评核销 弹窗
    /// </summary>
    public partial class HXCodeDialog : BaseDialog
    {
        public HXCodeDialog(string title)
        {
            InitializeComponent();
            tbTitle.Text = title;
            base.Loaded += new RoutedEventHandler(HXCodeDialog_Loaded);
        }

        private void HXCodeDialog_Loaded(object sender, RoutedEventArgs e)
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

        private async void Confirm_Click(object sender, RoutedEventArgs e)
        {
            // An empty code does nothing.
            if (Value == "") return;
            try
            {
                CallDataResult<ThirdPlantformReceipts> result = await App.admin.QueryReceiptInfo_DianPing(Value);
                // Missing data is treated as failure whatever the status value is.
                if (result.data == null)
                {
                    MessageBox.Show(result.message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
                // Close runs before the detail dialog opens, and the return skips the DialogResult
                // assignment below.
                Close();
                new HXCodeDetailDialog(result.status == 204, "大众点评", result.data).ShowDialog();
                return;
            }
            catch (KnightNotLoginException)
            {
                App.Unlogin();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // Reached after a logout or any other exception; in both cases the dialog then closes
            // with true.
            DialogResult = true;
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
            // Confirm_Click ignores its arguments, so passing nulls is enough.
            if (e.Key == Key.Return) Confirm_Click(null, null);
        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            // Each keypad button's Tag picks the action; its Content supplies the digits.
            switch (button.Tag.ToString())
            {
                case "Number":
                    string text = button.Content.ToString();
                    // Contains is a substring test, so a key whose content is "00" also passes and
                    // appends two zeros.
                    if (number.Contains(text)) txtValue.Text += text;
                    break;
                case "Delete":
                    if (txtValue.Text.Length > 0)
                        txtValue.Text = txtValue.Text.Substring(0, txtValue.Text.Length - 1);
                    break;
                case "Cancel":
                    DialogResult = false;
                    break;
                case "Confirm":
                    Confirm_Click(null, null);
                    break;
            }
        }

        /// <summary>
        /// Lists the characters the digit keys may contribute.
        /// </summary>
        private const string number = "00123456789";
    }
}
