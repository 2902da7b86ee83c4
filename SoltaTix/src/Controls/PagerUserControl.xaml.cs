/*
 * Shows a pager: a window of up to BtnNum consecutive page buttons, flanked when needed by the
 * first page, the last page and "..." spacers, plus previous and next buttons. Setting PageSize or
 * DataTotal recomputes the page count and rebuilds the list at page 1 through LoadListBtn and
 * loadBtnList. Clicks either move the selection inside the window through setBtn or shift the
 * window through loadBtnList. setBtn records the neighbours that Previous and Next use, and it
 * raises OnChangPageIndex except right after LoadListBtn. BtnNum must be set before PageSize or
 * DataTotal, since only those two setters rebuild.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    public partial class PagerUserControl : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Set by Previous and Next. While it is true, the next RadioButton_Checked call only
        /// clears it and returns.
        /// </summary>
        private bool _isUpDownBtn = false;//是否向上、向下按鈕

        private int _pageSize;//每頁顯示數量
        private int _dataTotal;//共多少條數據
        /// <summary>
        /// Set through BtnNum without a rebuild. A value of 0 leaves the list empty, because
        /// loadBtnList rejects an end index of 0.
        /// </summary>
        private int _btnNum;//實際顯示按鈕數量
        private int _pageNumber;//換算出頁數


        private ObservableCollection<PagerItem> _bindPage = new ObservableCollection<PagerItem>();
        /// <summary>
        /// Neighbours of the current button inside the window. Each is null when the current button
        /// sits at that edge of the window.
        /// </summary>
        private PagerItem _preBtn;//上一頁按鈕
        private PagerItem _curBtn;//當前頁按鈕
        private PagerItem _nextBtn;//下一頁按鈕

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 書籤顯示列表
        /// </summary>
        public ObservableCollection<PagerItem> BindPage
        {
            get { return _bindPage; }
            set { _bindPage = value; }
        }
        /// <summary>
        /// 每頁顯示數量
        /// </summary>
        public int PageSize
        {
            get { return _pageSize; }
            set
            {
                _pageSize = value;
                LoadListBtn();
            }
        }
        /// <summary>
        /// 數據總量
        /// </summary>
        public int DataTotal
        {
            get { return _dataTotal; }
            set
            {
                _dataTotal = value;
                LoadListBtn();
            }
        }
        public int BtnNum
        {
            get { return _btnNum; }
            set { _btnNum = value; }
        }
        public int PageNumber
        {
            get { return _pageNumber; }
        }

        /// <summary>
        /// Both bounds are -1 when there are no pages, and loadBtnList's guards treat -1 as
        /// invalid.
        /// </summary>
        public int MinIndex
        {
            get
            {
                if (_pageNumber > 0) return 1;
                else
                    return -1;
            }
        }
        public int MaxIndex
        {
            get
            {
                if (_pageNumber > 0) return _pageNumber;
                else
                    return -1;
            }
        }
        public Visibility IsShowPreBtn
        {
            get
            {
                // Both arrows stay visible while nothing is loaded. Otherwise each arrow hides at
                // the first page or the last page.
                if (_curBtn == null || _dataTotal == 0) return Visibility.Visible;
                else if (CurBtn.PageIndex > MinIndex) return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }
        public Visibility IsShowNextBtn
        {
            get
            {
                if (_curBtn == null || _dataTotal == 0) return Visibility.Visible;
                else if (CurBtn.PageIndex < MaxIndex) return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public PagerItem CurBtn
        {
            get { return _curBtn; }
            set { _curBtn = value; }
        }
        public PagerItem PreBtn
        {
            get { return _preBtn; }
        }
        public PagerItem NextBtn
        {
            get { return _nextBtn; }
        }

        public PagerUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// When false, the next setBtn call skips OnChangPageIndex once and sets this back to true.
        /// </summary>
        private bool _isChange = true;

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The list is given the collection object held at load time. Assigning a new
            // collection through the BindPage setter later does not reach PagerBtnList.
            MySp.DataContext = this;
            PagerBtnList.ItemsSource = BindPage;
        }

        private void myPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns to the empty state and notifies both arrow visibilities. They report Visible
        /// again because _curBtn is now null.
        /// </summary>
        private void clearBtn()
        {
            _pageNumber = 0;
            _preBtn = null;
            _curBtn = null;
            _nextBtn = null;
            _isUpDownBtn = false;
            _isChange = true;
            _bindPage.Clear();
            myPropertyChanged("IsShowPreBtn");
            myPropertyChanged("IsShowNextBtn");
        }

        /// <summary>
        /// 導航按鈕加載重置狀態
        /// </summary>
        public void LoadListBtn()
        {
            if (_pageSize <= 0)
            {
                clearBtn();
            }
            else if (_dataTotal <= 0)
            {
                clearBtn();
            }
            else
            {
                Reset();
                // Ceiling division. 95 items at 10 per page gives 9 with remainder 5, so 10 pages;
                // 90 items gives exactly 9.
                _pageNumber = _dataTotal % _pageSize == 0 ? _dataTotal / _pageSize : (_dataTotal / _pageSize) + 1;
                // The first window covers pages 1 to min(page count, BtnNum).
                int endIndex = _pageNumber >= _btnNum ? _btnNum : _pageNumber;
                // Suppresses the change event for the selection that loadBtnList makes next.
                _isChange = false;
                // Reset has just cleared _curBtn, so the selection is always page 1.
                loadBtnList(1, endIndex, _curBtn == null ? 1 : _curBtn.PageIndex);
            }
        }

        /// <summary>
        /// 上一頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Previous_Click(object sender, RoutedEventArgs e)
        {
            if (_curBtn == null) return;
            _isUpDownBtn = true;
            if (_preBtn == null)
            {
                // On page 1 nothing comes before. Otherwise the window moves to end just before
                // the current page, clamped to start at 1. For example, BtnNum 5 on page 6 gives
                // pages 1 to 5 with 5 selected.
                if (_curBtn.PageIndex <= 1) return;
                int curPageIndex = _curBtn.PageIndex - 1;
                int startPageIndex = curPageIndex - this.BtnNum + 1;
                if (startPageIndex < 1) startPageIndex = 1;
                loadBtnList(startPageIndex, curPageIndex, curPageIndex);
                // Cleared here after the rebuild. The other branch leaves the flag for
                // RadioButton_Checked to clear.
                _isUpDownBtn = false;
            }
            else
            {
                // Setting IsCheck notifies the item's binding before setBtn moves the selection to
                // it.
                _preBtn.IsCheck = true;
                setBtn(_preBtn);
            }
        }

        /// <summary>
        /// 下一頁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Next_Click(object sender, RoutedEventArgs e)
        {
            if (_curBtn == null) return;
            _isUpDownBtn = true;
            if (_nextBtn == null)
            {
                // Mirrors Previous, with the end clamped to MaxIndex. For example, with MaxIndex
                // 20 and BtnNum 5, leaving page 10 as the window end gives pages 11 to 15 with 11
                // selected.
                if (_curBtn.PageIndex >= MaxIndex) return;
                int curPageIndex = _curBtn.PageIndex + 1;
                int endPageIndex = curPageIndex + this.BtnNum - 1;
                if (endPageIndex >= MaxIndex) endPageIndex = MaxIndex;
                loadBtnList(curPageIndex, endPageIndex, curPageIndex);
                _isUpDownBtn = false;
            }
            else
            {
                _nextBtn.IsCheck = true;
                setBtn(_nextBtn);
            }
        }

        /// <summary>
        /// 加載書籤按鈕列表
        /// </summary>
        /// <param name="startIndex">開始位置</param>
        /// <param name="endIndex">結束位置</param>
        /// <param name="curIndex">當前選中位置</param>
        private void loadBtnList(int startIndex, int endIndex, int curIndex)
        {
            // Non-positive indices make the call a no-op that leaves the list as it was. These
            // include the -1 spacer page and the -1 bounds of an empty pager.
            if (startIndex <= 0) return;
            if (endIndex <= 0) return;
            if (curIndex <= 0) return;
            _bindPage.Clear();
            // A window that does not start at 1 gets a jump-to-page-1 button and a disabled spacer
            // before it.
            if (startIndex > 1)
            {
                _bindPage.Add(new PagerItem()
                {
                    IsCheck = false,
                    IsShow = Visibility.Visible,
                    PageIndex = 1,
                    Text = "1",
                    IsChangeBtn = true
                });
                _bindPage.Add(new PagerItem()
                {
                    IsCheck = false,
                    Enable = false,
                    Width = 15,
                    IsShow = Visibility.Visible,
                    PageIndex = -1,
                    Text = "...",
                    Background = "Transparent",
                    IsChangeBtn = true
                });
 
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                PagerItem tmp_item = new PagerItem()
                {
                    IsCheck = false,
                    IsShow = Visibility.Visible,
                    PageIndex = i,
                    Text = i.ToString()
                };
                if (i == startIndex) tmp_item.IsStartBtn = true;
                if (i == endIndex) tmp_item.IsEndBtn = true;
                if (curIndex == i) _curBtn = tmp_item;
 
 
                _bindPage.Add(tmp_item);
            }

            // A window that ends before the last page gets a disabled spacer and a last-page
            // button after it, both with PageIndex MaxIndex. For example, MaxIndex 20 with window
            // 6 to 10 shows 1, ..., 6 to 10, ..., 20.
            if (_bindPage[_bindPage.Count - 1].PageIndex < MaxIndex)
            {
                _bindPage.Add(new PagerItem()
                {
                    IsCheck = false,
                    Enable = false,
                    Width = 15,
                    IsShow = Visibility.Visible,
                    PageIndex = MaxIndex,
                    Text = "...",
                    Background = "Transparent",
                    IsChangeBtn = true
                });
                 _bindPage.Add(new PagerItem()
                {
                    IsCheck = false,
                    IsShow = Visibility.Visible,
                    PageIndex = MaxIndex,
                    Text = MaxIndex.ToString(),
                    IsChangeBtn = true
                });
            }

            _curBtn.IsCheck = true;
            setBtn(_curBtn);
        }

        private void setBtn(PagerItem curBtn)
        {
            int curIndex = 0;
            _preBtn = null;
            _nextBtn = null;
            _curBtn = curBtn;
            // Finds the current button's position by reference, not by page number, since spacers
            // and edge buttons can share page numbers.
            for (int i = 0; i < _bindPage.Count; i++)
            {
                if (_curBtn == _bindPage[i])
                {
                    curIndex = i;
                    break;
                }
            }

            // IsStartBtn and IsEndBtn stop the neighbour lookup at the window edges. As a result
            // _preBtn and _nextBtn are window pages, never spacers or jump buttons.
            if (!curBtn.IsStartBtn) _preBtn = _bindPage[curIndex - 1];
            if (!curBtn.IsEndBtn) _nextBtn = _bindPage[curIndex + 1];
            myPropertyChanged("IsShowPreBtn");
            myPropertyChanged("IsShowNextBtn");
            // This call consumes the flag whether or not an event is raised.
            if (!_isChange)
                _isChange = true;
            else if (OnChangPageIndex != null)
                OnChangPageIndex(this, new PagerEventArgs()
                {
                    PageIndex = curBtn.PageIndex
                });
        }

        /// <summary>
        /// 整頁按鈕選中事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            if (_isUpDownBtn)
            {
                _isUpDownBtn = false;
                return;
            }
            RadioButton btn = (sender as RadioButton);
            PagerItem p = (btn.DataContext as PagerItem);
            // Jump and spacer buttons rebuild the window so that the chosen page ends it, while
            // page 1 starts it instead. For example, with BtnNum 5 and MaxIndex 20, clicking 20
            // gives pages 16 to 20 and clicking 1 gives pages 1 to 5.
            if (p.IsChangeBtn)
            {
                int startIndex = 0, endIndex = 0;
                int curIndex = p.PageIndex;
                if (curIndex == 1)
                {
                    startIndex = 1;
                    endIndex = BtnNum;
                }
                else
                {
                    endIndex = p.PageIndex;
                    startIndex = endIndex - BtnNum + 1;
                }
 
                if (startIndex <= 1) startIndex = 1;
                // The clamps keep the window inside 1..MaxIndex. A -1 spacer yields a -1 end
                // index, which loadBtnList ignores.
                if (endIndex >= MaxIndex) endIndex = MaxIndex;
                loadBtnList(startIndex, endIndex, curIndex);
            }
            else
                setBtn(p);
        }

        public delegate void ChangePageIndexHandler(object sender, PagerEventArgs e);
        public event ChangePageIndexHandler OnChangPageIndex;

        /// <summary>
        /// Clears only the current and neighbour references. The list and the page count stay, and
        /// LoadListBtn rebuilds them right after.
        /// </summary>
        public void Reset()
        {
            _curBtn = null;
            _nextBtn = null;
            _preBtn = null;
        }
    }
}
