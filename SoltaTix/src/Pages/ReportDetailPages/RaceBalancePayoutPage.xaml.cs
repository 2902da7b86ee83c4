/*
 * Shows an account detail's race balance payouts in a data grid, ten rows per page. The public
 * Bind keeps the array and shows page 1. Each pager page change then refills the observable
 * collection that the grid displays.
 */
using System.Linq;
using System.Windows.Controls;
using SoltaTix.Controls;
using SoltaTix.Dialog;
using DAL.Model;

namespace SoltaTix.Pages.ReportDetailPages {
    /// <summary>
    /// RaceBalancePayoutPage.xaml 的交互逻辑
    /// </summary>
    public partial class RaceBalancePayoutPage : Page, IReportDetailPage {
        System.Collections.ObjectModel.ObservableCollection<object> itemSource = new System.Collections.ObjectModel.ObservableCollection<object>();
        public RaceBalancePayoutPage() {
            InitializeComponent();
            dataGrid.ItemsSource = itemSource;
        }
        RaceBalancePayoutResult[] datas;
        public void Bind(AccountDataDetailListResult data) {
            // Once the array is stored, later calls are ignored, so the first data stays.
            if (datas != null) return;

            datas = data.raceBalancePayouts;
            Bind(1);
        }

        void Bind(int pageIndex) {
            itemSource.Clear();
            // Pages start at 1: for page 2, Skip(10).Take(10) yields rows 11 to 20.
            foreach (var d in this.datas.Skip((pageIndex - 1) * 10).Take(10)) {
                itemSource.Add(d);
            }
            // The row total reaches the pager only on page 1, which the first Bind always shows.
            if (pageIndex == 1)
                pager.DataTotal = datas.Length;
        }
        private void pager_OnChangPageIndex(object sender, PagerEventArgs e) {
            Bind(e.PageIndex);
        }

    }
}
