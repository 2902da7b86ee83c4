/*
 * Event data holding one text value, used by TopBox's SearcherEventHandler delegate.
 */
using System;

namespace SoltaTix.Controls
{
    public class SearchOrderArgs : EventArgs
    {
        private string _text;
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
    }
}
