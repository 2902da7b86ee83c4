/*
 * Shows the account-statement race-income rows of a report result in a grid, ten rows per page.
 * The public Bind stores the rows and shows page one. After that, the pager's page-change handler
 * calls the private Bind, which refills the grid's bound collection with that page's rows.
 */
using DAL.Model;
using SoltaTix.Controls;
using System.Linq;
using System.Windows.Controls;

namespace SoltaTix.Pages.ReportDetailPages
{
    public partial class AccountStatementRaceIncomesPage : Page, IReportDetailPage
    {
        /// <summary>
        /// Once this holds a non-null array, later public Bind calls keep it and ignore their data.
        /// </summary>
        private AccountStatementRaceIncomesResult[] datas;

         public AccountStatementRaceIncomesPage()
        {
            InitializeComponent();
            dataGrid.ItemsSource = itemSource;
        }

        System.Collections.ObjectModel.ObservableCollection<object> itemSource = new System.Collections.ObjectModel.ObservableCollection<object>();

        public void Bind(AccountDataDetailListResult data)
        {
            if (datas != null)    return;

            datas = data.accountStatementRaceIncomes; 
            Bind(1);
        }

        void Bind(int pageIndex)
        {
            itemSource.Clear();

            // Page numbers start at 1. Page 3 skips 20 rows and takes up to 10, which is rows 21
            // to 30. A page past the end leaves the grid empty.
            foreach (var order in datas.Skip((pageIndex - 1) * 10).Take(10))
                itemSource.Add(order);

            // The pager total is set only when page one is bound, which is the first load.
            if (pageIndex == 1)
                this.pager.DataTotal = datas.Length;
        }

        private void pager_OnChangPageIndex(object sender, PagerEventArgs e)
        {
           Bind(e.PageIndex);
        }
    }
}
