/*
 * Hosts seven report sub-pages behind a radio-button strip, fetching the account detail list for a
 * date range once and handing the same result to whichever sub-page is selected. The constructor
 * builds the sub-page list, checks the one at index and starts the load itself. When the load
 * finishes, RadioButton_Click shows the checked page and binds the data. Later clicks reuse the
 * stored data without requesting it again.
 */
using DAL;
using DAL.Model;
using SoltaTix.Pages.ReportDetailPages;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Pages
{
    /// <summary>
    /// StatisticsReportDetailPage.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticsReportDetailPage : Page {
        public StatisticsReportDetailPage(Page parent, DateTime startDate, DateTime endDate, int index = 0) {
            InitializeComponent();
            // index must be 0–6 to match one of these seven entries; exactly one is checked
            // because RadioButton_Click picks the selection with SingleOrDefault.
            subPages = new ObservableCollection<Radio>() {
                new Radio(){ name="已结算订单",value=new ConsumeOrdersPage(this),isChecked=false },
                new Radio(){ name="收银订单",value=new OfflineOrdersPage(),isChecked=false },
                new Radio(){ name="储值订单",value=new RechargeOrdersPage(),isChecked=false },
                new Radio(){ name="马主支付单",value=new RaceBalancePayoutPage(),isChecked=false },
                new Radio(){ name="马场提现单",value=new PresentApplicationsPage(),isChecked=false },
                new Radio(){ name="平台手续费",value=new CommissionChargesPage(),isChecked=false },
                new Radio(){ name="余额流水单",value=new AccountStatementRaceIncomesPage(),isChecked=false },
            };
            this.parent = parent;
            this.startDate = startDate;
            this.endDate = endDate;
            subPages[index].isChecked = true;
            radioTravelType.ItemsSource = subPages;
            // The handler is called directly instead of being attached to Loaded, so the request
            // starts as soon as the page is constructed.
            StatisticsReportDetailPage_Loaded(null, null);
        }

        private ObservableCollection<Radio> subPages;

        private Page parent;

        private DateTime startDate, endDate;

        private AccountDataDetailListResult data;

        private async void StatisticsReportDetailPage_Loaded(object sender, RoutedEventArgs e) {
            try {
                App.mainWindow.LoadingShow("加载中");
                var clientdata = await App.admin.AccountInfoDetailList(startDate, endDate);
                data = clientdata.data;
                // Shows the initially checked sub-page only after data is stored, so it is bound
                // to the fetched result.
                RadioButton_Click(null, null);
            } catch (Exception ex) {
                MessageBox.Show(ex.Message);
            } finally {
                // Runs on success and on error, so the loading overlay is always removed.
                App.mainWindow.LoadingHide();
            }
        }

        private class Radio : NotifyProperty {
            public string name { get; set; }
            private bool _isChecked;
            public bool isChecked {
                get { return _isChecked; }
                set { _isChecked = value; onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("isChecked")); }
            }
            public IReportDetailPage value { get; set; }
        }

        private void btnBack_MouseDown(object sender, MouseButtonEventArgs e) {
            // Returns to the page passed in by the caller rather than navigating back through
            // history.
            App.mainWindow.navigate(parent);
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e) {
            var value = subPages.SingleOrDefault(p => p.isChecked).value;
            FrameBox.Content = value;
            // Every switch rebinds the stored result, so each sub-page gets the same date-range
            // data.
            value.Bind(data);
        }
    }
}
