/*
 * Builds a stack of navigation buttons from a name-to-page map and raises OnNavigate when one is
 * selected. SetNavigateList creates the buttons and selects the first entry. Both clicks and
 * direct CheckPage calls look the button up by name in btnDict, which also backs the page indexer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    /// <summary>
    /// NavigateBox.xaml 的交互逻辑
    /// </summary>
    public partial class NavigateBox
    {
        public delegate void NavigateEventHandler(object sender, NavigateArgs e);
        public event NavigateEventHandler OnNavigate;

        Dictionary<string, NavigateButton> btnDict = new Dictionary<string, NavigateButton>();
        private NavigateButton _curBtn;

        public NavigateBox()
        {
            InitializeComponent();
        }

        public void SetNavigateList(Dictionary<string, Tuple<Page, string>> navigateList)
        {
            btnDict.Clear();
            foreach (var item in navigateList)
            {
                NavigateButton btn = new NavigateButton(item.Key, item.Value.Item1, item.Value.Item2);
                btn.Style = FindResource("NavigateBtn") as Style;
                btn.Click += Btn_Click;
                btnDict.Add(item.Key, btn);
                SpBtnList.Children.Add(btn);
            }
            if (btnDict.Count > 0)
                CheckPage(btnDict.Keys.First());
        }

        void Btn_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            // The lookup uses the button's Content text, so it needs that text to equal the key
            // the button was stored under.
            CheckPage(btn.Content.ToString());
        }

        public void CheckPage(string pageName)
        {
            var btn = btnDict[pageName];
            // The previous button is unchecked before the new one is checked, so at most one
            // appears selected. An unknown name throws at the dictionary lookup before any state
            // changes.
            if (_curBtn != null)
            {
                _curBtn.IsCheck = false;
            }
            _curBtn = btn;
            _curBtn.IsCheck = true;
            if (OnNavigate != null)
                OnNavigate(this, new NavigateArgs(_curBtn, _curBtn.Content.ToString(), _curBtn.Page));
        }
        public Page this[string pageName]
        {
            get { return btnDict[pageName].Page; }
        }

        private void btnLogo_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.cashier-vendor.example/");
        }

    }


}
