/*
 * A page whose constructor only loads its XAML markup, with no code-behind logic.
 */
using DAL.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SoltaTix.Pages.ReportPages
{
    public partial class UndoneReportPage : Page
    {
        public UndoneReportPage()
        {
            this.InitializeComponent();
        }
    }
}
