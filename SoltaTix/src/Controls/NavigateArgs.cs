/*
 * Carries one navigation choice to event handlers: the clicked button, its text and the page it
 * stands for. All three are fixed at construction and exposed read-only.
 */
using System;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    public class NavigateArgs : EventArgs
    {
        private Button _checkBtn;
        public Button CheckBtn
        {
            get { return _checkBtn; }
        }

        private string _text;
        public string Text
        {
            get { return _text; }
        }

        private Page _page;
        /// <summary>
        /// 点击的button对应的页面
        /// </summary>
        public Page Page
        {
            get { return _page; }
        }

        /// <summary>
        /// The values are stored as given, with no null checks.
        /// </summary>
        public NavigateArgs(Button btn, string text, Page page)
        {
            _checkBtn = btn;
            _text = text;
            _page = page;
        }
    }
}
