/*
 * Membership confirmation dialog that fills the Items list with one fixed entry when loaded, a
 * gold membership priced 10000, and closes with true on confirm or false on cancel. Dragging with
 * the left button held moves the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using DAL;
using DAL.Model;
using DAL.DataContext;
using System.Windows.Controls.Primitives;
using System.Collections.ObjectModel;

namespace SoltaTix.Dialog
{
    /// <summary>
    /// CheckMembershipDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CheckMembershipDialog : BaseDialog
    {
        public CheckMembershipDialog()
        {
            InitializeComponent();
            this.Loaded += CheckMembershipDialog_Loaded;
        }

        private void CheckMembershipDialog_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableCollection<TestModel> list = new ObservableCollection<TestModel>();
            // The list is rebuilt on each Loaded event, so it always holds just this single item.
            list.Add(new TestModel() { id = 1, name = "VIP黄金会籍", price = 10000 });

            this.Items.ItemsSource = list;
        }

        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }

    /// <summary>
    /// Row shape bound in the list; price is a double here, while the cash dialog works in decimal.
    /// </summary>
    public class TestModel
    {
        public int id { get; set; }
        public string name { get; set; }
        public double price { get; set; }
    }
}
