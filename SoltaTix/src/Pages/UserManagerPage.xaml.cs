/*
 * Lists users in pages of _pageSize through the pager, showing them in an ObservableCollection
 * bound once to UserItemsControl. Query state is kept in _mobile, _searchType and _pageIndex. Each
 * search or filter button sets these fields, moves back to page 1, resets the pager and reloads,
 * while paging changes only the index. The pager total is updated only by page-1 requests. Opening
 * a row navigates to UserDetailPage and passes this instance so its back button returns here.
 */
using DAL.Model;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace SoltaTix.Pages
{
    /// <summary>
    /// UserManagerPage.xaml 的交互逻辑
    /// </summary>
    public partial class UserManagerPage : Page
    {
        /// <summary>
        /// This is the keyword from the last search. Typing alone doesn't change it until
        /// Button_Click or Enter.
        /// </summary>
        string _mobile;
        /// <summary>
        /// The collection is bound once in the constructor. Each load clears and refills it instead
        /// of rebinding.
        /// </summary>
        private ObservableCollection<UserInfoModel> _users = new ObservableCollection<UserInfoModel>();
        private int _pageIndex = 1;
        private int _pageSize = 20;
        /// <summary>
        /// The value is set to 1 by the Today button and 2 by the Tomorrow button. All and advanced
        /// search reset it to 0.
        /// </summary>
        private int _searchType = 0;

        public UserManagerPage()
        {
            InitializeComponent();
            this.Loaded += UserManagerPage_Loaded;

            this.pager1.BtnNum = 5;
            this.pager1.PageSize = this._pageSize;

            UserItemsControl.ItemsSource = _users;
        }

        private void UserManagerPage_Loaded(object sender, RoutedEventArgs e)
        {
            loadData();
        }

        private async void loadData()
        {
            App.mainWindow.LoadingShow("加载中..");
            var list = await App.admin.GetUsers(_mobile, this._searchType, this._pageIndex, _pageSize);
            // Every filter change forces page 1, so the total is refreshed whenever the query
            // changes and reused while paging.
            if (this._pageIndex == 1)
                this.pager1.DataTotal = list.totalCount;
            _users.Clear();

            foreach (var item in list.datas)
            {
                // Only a null mobile falls back to linkphone.
                item.mobile = item.mobile ?? item.linkphone;
                _users.Add(item);
            }
            App.mainWindow.LoadingHide();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            _mobile = this.tbKeyword.Text.Trim();
            this._pageIndex = 1;
            pager1.Reset();

            loadData();
        }


        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Dialog.AddUserDialog dialog = new Dialog.AddUserDialog();
            // Convert.ToBoolean turns a null dialog result into false, so only a confirmed add
            // reloads the list.
            if(Convert.ToBoolean(dialog.ShowDialog())) 
                loadData();
        }


        private void pager1_OnChangPageIndex(object sender, Controls.PagerEventArgs e)
        {
            // The keyword and search type stay unchanged, so only the page moves.
            this._pageIndex = e.PageIndex;
            loadData();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            var data = btn.DataContext as UserInfoModel;
            // Passing this lets the detail page return to this same instance, with its keyword,
            // filter and page intact.
            App.mainWindow.navigate(new UserDetailPage(data.id, this));
        }

        private void tbKeyword_KeyDown(object sender, KeyEventArgs e)
        {
            // Passing nulls works because Button_Click reads neither argument.
            if (e.Key == Key.Return)
                Button_Click(null, null);
        }

        private void Btn_Tomorrow(object sender, RoutedEventArgs e)
        {
            this._searchType = 2;
            this._pageIndex = 1;
            pager1.Reset();
            loadData();
        }

        private void Btn_Today(object sender, RoutedEventArgs e)
        {
            this._searchType = 1;
            this._pageIndex = 1;
            pager1.Reset();
            loadData();
        }

        private void Btn_All(object sender, RoutedEventArgs e)
        {
            this._searchType = 0;
            this._pageIndex = 1;
            pager1.Reset();
            loadData();
        }

        private void Btn_Advance(object sender, RoutedEventArgs e)
        {
            if (this.advance_search_items.Visibility == Visibility.Collapsed)
            {
                this.btnAdvance.Content = "隐藏高级检索";
                this.advance_search_items.Visibility = Visibility.Visible;
            }
            else
            {
                this.btnAdvance.Content = "高级检索";
                this.advance_search_items.Visibility = Visibility.Collapsed;
            }
        }

        private void Btn_Advance_Search(object sender, RoutedEventArgs e)
        {
            // Advanced search clears the Today or Tomorrow filter and starts again from page 1.
            this._searchType = 0;
            this._pageIndex = 1;
            pager1.Reset();
            loadDataAdvance();
        }


        private async void loadDataAdvance()
        {
            App.mainWindow.LoadingShow("加载中..");
            var list = await App.admin.GetUsers(_mobile, this._searchType, this._pageIndex, _pageSize);
            if (this._pageIndex == 1)
                this.pager1.DataTotal = list.totalCount;
            _users.Clear();

            foreach (var item in list.datas)
            {
                item.mobile = item.mobile ?? item.linkphone;
                _users.Add(item);
            }
            App.mainWindow.LoadingHide();
        }
    }
}
