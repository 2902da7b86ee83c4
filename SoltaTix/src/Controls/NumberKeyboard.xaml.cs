/*
 * Number_Click re-raises a button click as this control's own Click event, keeping the original
 * button as sender. btnNumbers holds the ten digit buttons so that index n is btn n.
 */
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    /// <summary>
    /// NumberKeyboard.xaml 的交互逻辑
    /// </summary>
    public partial class NumberKeyboard
    {
        public Button[] btnNumbers;

        public NumberKeyboard()
        {
            InitializeComponent();
            btnNumbers = new Button[] { btn0, btn1, btn2, btn3, btn4, btn5, btn6, btn7, btn8, btn9 };

        }

        private void Number_Click(object sender, RoutedEventArgs e)
        {
            // Copying the handler first keeps it from going null between the check and the call.
            RoutedEventHandler handler = Click;
            if (handler != null)
                handler(sender, e);
        }

        public event RoutedEventHandler Click;  
    }
}
