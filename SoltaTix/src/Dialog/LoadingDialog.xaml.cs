/*
 * Loading dialog whose message changes only when given non-empty text, with a static helper that
 * builds a LoadingDialogObject from a parent window.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// LoadingDialog.xaml 的交互逻辑
    /// </summary>
    public partial class LoadingDialog : BaseDialog
    {
        public LoadingDialog(string content = null)
        {
            InitializeComponent();

            // Null or empty content keeps the text that the XAML sets.
            if (!string.IsNullOrEmpty(content))
                tbLoading.Text = content;
        }

        public static LoadingDialogObject ShowLoading(Window parent, string content = null)
        {
            return new LoadingDialogObject(parent, content);
        }
    }
}
