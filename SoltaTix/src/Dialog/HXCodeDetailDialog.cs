/*
 * Shows one third-party receipt and either verifies or reprints it. The receipt flag picks the
 * mode in bind. When true, the status shows the receipt time and the button reads as print. When
 * false, the status reads as unverified and the button confirms verification. Button_Click tells
 * the modes apart by the button's text. Verifying calls UnifiedVerifyReceipt_DianPing, swaps the
 * data field for the server's returned record, rebinds as verified and prints. Both paths print
 * from the data field.
 */
using DAL;
using DAL.Model;
using SoltaTix.Apis;
using System;
using System.Windows;
using System.Windows.Input;
namespace SoltaTix.Dialog
{
    public partial class HXCodeDetailDialog : BaseDialog
    {
        public HXCodeDetailDialog(bool receipt, string payId, ThirdPlantformReceipts data)
        {
            InitializeComponent();
            this.data = data;
            tbPayId.Text = payId;
            bind(receipt);
        }

        private void bind(bool receipt)
        {
            tbCode.Text   = data.code;
            tbTitle.Text  = data.projectTitle;
            tbPrice.Text  = data.price;
            // For example, a receipt time of 3:05 pm on the 9th shows as "yyyy-MM-dd 15:05" with
            // that day's date filled in; unverified records never read receipTime.
            tbStatus.Text = receipt ? data.receipTime.ToString("yyyy-MM-dd HH:mm") : "未核销";
            button.Content = receipt ? "打小票" : "确认核销";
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

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            // The mode is read back from the label set in bind, so both strings must stay
            // identical for verification to run.
            if (button.Content.ToString() == "确认核销")
            {
                try
                {
                    CallDataResult<ThirdPlantformReceipts> result = await App.admin.UnifiedVerifyReceipt_DianPing(data.code);
                    // Only status 1 is success; anything else leaves data and the display
                    // unchanged.
                    if (result.status != 1)
                    {
                        MessageBox.Show(result.message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                        return;
                    }
                    // Replacing data before bind(true) lets the status show the server's receipt
                    // time and the ticket print the updated record.
                    data = result.data;
                    bind(true);
                    print();
                }
                catch (KnightNotLoginException)
                {
                    App.Unlogin();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            else
            {
                print();
            }
        }

        private void print()
        {
            // The pay id comes from the text block filled in the constructor, not from data.
            PrintHelper.Print(data.code, data.projectTitle, data.decimalPrice, tbPayId.Text, data.id, CategoryType.DZDP);
        }

        /// <summary>
        /// Set by the constructor and replaced after a successful verification; bind and print both
        /// read it.
        /// </summary>
        private ThirdPlantformReceipts data;
    }
}
