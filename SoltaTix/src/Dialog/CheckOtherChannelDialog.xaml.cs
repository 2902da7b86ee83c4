/*
 * Lets the user pick another payment channel: the list shows the types from
 * RaceInfoManage.GetOtherTypes(), and clicking one stores it in Value and closes with true. Cancel
 * closes with false and leaves Value unassigned.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DAL;
using DAL.DataContext;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// CheckOtherChannelDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CheckOtherChannelDialog : BaseDialog
    {
        public CheckOtherChannelDialog()
        {
            InitializeComponent();
            this.Loaded += CheckOtherChannelDialog_Loaded;
        }

        private void CheckOtherChannelDialog_Loaded(object sender, RoutedEventArgs e)
        {
            this.icTypes.ItemsSource = RaceInfoManage.GetOtherTypes();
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

        /// <summary>
        /// Read by the caller after a true result; only Button_Click assigns it.
        /// </summary>
        public OtherPayType Value { get; private set; }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each generated button's DataContext is the item it was created for, so the cast
            // yields the clicked type.
            this.Value = (OtherPayType)((FrameworkElement)sender).DataContext;
            DialogResult = true;
        }
    }
}
