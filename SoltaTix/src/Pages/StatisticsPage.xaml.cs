/*
 * Runs a tabbed statistics page in which each tab header maps to a NavigatePageModel, a dictionary
 * of sub-pages keyed by radio-button tag that also remembers a default page. Selecting a tab
 * stores its header in curModelName and shows that tab's default page. Checking a radio button
 * sets which toolbar controls are visible and swaps in the page under its tag, which then becomes
 * that tab's default, so returning to the tab restores it. The date pickers pass a range to the
 * settled-statistics page and reload it.
 */
using SoltaTix.Pages.ReportPages;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Pages
{
    /// <summary>
    /// StatisticsPage.xaml 的交互逻辑
    /// </summary>
    public partial class StatisticsPage : Page
    {
        /// <summary>
        /// Keyed by TabItem header; one UndoneReportPage instance is shared by four of these
        /// models.
        /// </summary>
        private Dictionary<string, NavigatePageModel> navigateList = new Dictionary<string, NavigatePageModel>();

        /// <summary>
        /// Stays empty until a tab is selected, and navigatePage does nothing while it is empty.
        /// </summary>
        private string curModelName = string.Empty;

        public StatisticsPage()
        {
            InitializeComponent();
            // Must run before the radio button is checked, because its Checked handler reaches
            // navigatePage, which indexes navigateList.
            loadNavigateList();
            curRadioBtn.IsChecked = true;

            this.Loaded += StatisticsPage_Loaded;
        }

        #region 页面加载

        private void StatisticsPage_Loaded(object sender, RoutedEventArgs e)
        { }
        #endregion

        #region 顶部控制相关
        /// <summary>
        /// RadioButton选中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rBtn = sender as RadioButton;
            if (rBtn == null) return;
            // The Tag is required here; it selects both the toolbar layout and the page key.
            setDayControlVisibility(rBtn.Tag.ToString());
            navigatePage(rBtn.Tag.ToString());
        }

        /// <summary>
        /// 日期控件显示隐藏
        /// </summary>
        /// <param name="tag"></param>
        private void setDayControlVisibility(string tag)
        {
            // Everything is hidden first, so a tag that matches no case leaves all four controls
            // hidden.
            dateControl.Visibility = Visibility.Hidden;
            dayKnotBtn.Visibility = Visibility.Hidden;
            exportBtn.Visibility = Visibility.Hidden;
            allProjectBtn.Visibility = Visibility.Hidden;

            switch (tag)
            {
                case "今日统计":
                    exportBtn.Visibility = Visibility.Visible;
                    dayKnotBtn.Visibility = Visibility.Visible;
                    break;
                case "已日结统计":
                    dateControl.Visibility = Visibility.Visible;
                    allProjectBtn.Visibility = Visibility.Visible;
                    exportBtn.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// 初始化导航页面
        /// </summary>
        private void loadNavigateList()
        {
            //注册营收统计Page
            CurDayStatisticsPage curDayStatisticsPage = new CurDayStatisticsPage();
            // This one instance is reused for four tabs, so any state it holds is shared among
            // them.
            UndoneReportPage undoneReportPage = new UndoneReportPage();
            AlreadySettlementPage alreadySettlementPage = new AlreadySettlementPage();

            // Dictionary.Add throws on a duplicate key, and these keys must match the tab headers
            // exactly, or navigatePage throws KeyNotFoundException.
            navigateList.Add("营收统计", new NavigatePageModel(curDayStatisticsPage));
            navigateList.Add("项目统计", new NavigatePageModel(undoneReportPage));

            navigateList.Add("教练费", new NavigatePageModel(undoneReportPage));
            navigateList.Add("饲养费", new NavigatePageModel(undoneReportPage));
            navigateList.Add("渠道分析", new NavigatePageModel(undoneReportPage));

            // Only the revenue tab holds the radio-button keys; on other tabs, picking a radio
            // button finds no page and leaves the frame as it is.
            navigateList["营收统计"].Add("今日统计", curDayStatisticsPage);
            navigateList["营收统计"].Add("已日结统计", alreadySettlementPage);

            navigateList["项目统计"].Add("项目统计", undoneReportPage);

            navigateList["教练费"].Add("教练费", undoneReportPage);
            navigateList["饲养费"].Add("饲养费", undoneReportPage);
            navigateList["渠道分析"].Add("渠道分析", undoneReportPage);
        }


        /// <summary>
        /// 导航切换Page
        /// </summary>
        private void navigatePage(string pageName)
        {
            // Radio-button changes made before any tab is chosen update only the toolbar.
            if (string.IsNullOrEmpty(curModelName)) return;
            System.Windows.Controls.Page page = null;

            // An empty name comes from a tab change and restores the page last shown on that tab.
            if (string.IsNullOrEmpty(pageName)) 
                page = navigateList[curModelName].DefaultPage;
            else
                navigateList[curModelName].TryGetValue(pageName, out page);
            // An unknown key leaves the frame and the remembered default unchanged.
            if (page == null) return;

            FrameBox.Content = page;
            // The page is remembered per tab, so switching away and back shows it again.
            navigateList[curModelName].DefaultPage = page;
        }
        #endregion

        /// <summary>
        /// 已日结统计：所选日期范围（含结束日）
        /// </summary>
        private void dpDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // The page reloads only once both ends are chosen.
            if (dpStartDate.SelectedDate == null || dpEndDate.SelectedDate == null) return;
            // Reached directly through the revenue model, whichever tab is current.
            var page = (AlreadySettlementPage)navigateList["营收统计"]["已日结统计"];
            page.startDate = dpStartDate.SelectedDate.Value;
            // The end becomes an exclusive bound at midnight after the chosen day: picking the 1st
            // to the 3rd gives start = 1st 00:00 and end = 4th 00:00.
            page.endDate = dpEndDate.SelectedDate.Value.AddDays(1);
            page.loadData();
        }

        /// <summary>
        /// TabControl选中变化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from nested selectors, with a non-TabItem or no
            // added item at all; the null check drops both.
            var tabItem = e.AddedItems.Count > 0 ? e.AddedItems[0] as TabItem : null;
            if (tabItem == null) return;
            // An empty header is ignored, and curModelName keeps its previous tab.
            if (string.IsNullOrEmpty(tabItem.Header.ToString())) return;
            curModelName = tabItem.Header.ToString();
            navigatePage(string.Empty);
        }
    }

    /// <summary>
    /// 菜单Model
    /// </summary>
    public class NavigatePageModel : Dictionary<string, System.Windows.Controls.Page>
    {
        /// <summary>
        /// The dictionary starts empty; the default page is shown for this tab until a keyed page
        /// replaces it.
        /// </summary>
        public NavigatePageModel(System.Windows.Controls.Page defaultPage)
        {
            DefaultPage = defaultPage;
        }

        public System.Windows.Controls.Page DefaultPage { get; set; }
    }
}
