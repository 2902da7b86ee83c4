/*
 * Event data holding a settable page index, which stays zero until assigned.
 */
using System;

namespace SoltaTix.Controls
{
    public class PagerEventArgs : EventArgs
    {
        private int _pageIndex;
        public int PageIndex
        {
            get { return _pageIndex; }
            set { _pageIndex = value; }
        }

        public PagerEventArgs()
        {
        }
    }
}
