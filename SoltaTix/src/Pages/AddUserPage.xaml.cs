/*
 * Code-behind for the add-user page: two button handlers each open an element centred on the
 * clicked button, one for CheckMembership and one for CheckCourse.
 */
using System.Windows;
using System.Windows.Controls;
using SoltaTix.Controls;
using DAL;
using DAL.Model;

namespace SoltaTix.Pages
{
    /// <summary>
    /// AddUserPage.xaml 的交互逻辑
    /// </summary>
    public partial class AddUserPage : Page
    {
        public AddUserPage()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // PlacementTarget is the clicked button (null if the sender is not a Button), and
            // HorizontalOffset 215 shifts the element sideways from that centred position.
            CheckMembership.IsOpen = true;
            CheckMembership.StaysOpen = true;
            CheckMembership.PlacementTarget = sender as Button;
            CheckMembership.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;

            CheckMembership.HorizontalOffset = 215;

        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            CheckCourse.IsOpen = true;
            CheckCourse.StaysOpen = true;
            CheckCourse.PlacementTarget = sender as Button;
            CheckCourse.Placement = System.Windows.Controls.Primitives.PlacementMode.Center;
            CheckCourse.HorizontalOffset = 215;
        }
    }
}
