/*
 * Shows a paged, scrollable list of album photos grouped by day and by before or after 14:00, with
 * a date filter, a half-day filter, multi-select delete, upload and full-size preview.
 * Bind(pageIndex, more) turns the date picker and the two half-day checkboxes into a start/end
 * range for the async Bind, which fetches 20 items per page and appends each item to the last
 * group in datas or to a new group. The async Bind stores the next page number in scroll.Tag, and
 * Scroll_ScrollChanged reads it to load more when the bottom is reached; a tag of 0 or -1 means no
 * load. Thumbnails and full images are read from a local cache folder, or downloaded into it when
 * absent.
 */
using DAL.Model;
using SoltaTix.Controls;
using SoltaTix.Dialog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace SoltaTix.Pages
{
    /// <summary>
    /// PhotoUploadPage.xaml 的交互逻辑
    /// </summary>
    public partial class PhotoUploadPage : Page
    {
        /// <summary>
        /// Holds the images that share one day and one half-day; key uses the same formula as
        /// GetKey so Bind can tell whether an item belongs to the last group.
        /// </summary>
        public class ImageGroup
        {
            public string date { get; private set; }
            public string time { get; private set; }
            public int key { get; private set; }
            public ObservableCollection<Image> images { get; private set; }

            public ImageGroup(DateTime dateTime) 
            {
                DateTime h14 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 14, 0, 0);
                this.date = dateTime.ToString("yyyy.MM.dd");
                this.time = (dateTime < h14 ? "14:00前" : "14:00后");
                // The key is the day's yyyyMMdd digits followed by 00, plus 1 from 14:00 on, so
                // both halves of a day differ by 1 and keys grow with time; the ten-digit number
                // stays below int.MaxValue only for years up to 2147.
                this.key = int.Parse(string.Format("{0:yyyyMMdd}00", dateTime)) + (dateTime < h14 ? 0 : 1);
                this.images = new ObservableCollection<Image>();
            }
        }

        /// <summary>
        /// A bindable photo item: isCheck backs its selection checkbox, and width drives height so
        /// every thumbnail keeps the same aspect.
        /// </summary>
        public class Image : DAL.Model.NotifyProperty
        {
            private BitmapImage _image = null;
            private double _width;
            private double _height;

            public BitmapImage image
            {
                get { return _image; }
                private set
                {
                    _image = value;
                    onPropertyChanged(new PropertyChangedEventArgs("image"));
                }
            }

            private bool _isCheck = false;
            public bool isCheck
            {
                get { return _isCheck; }
                set
                {
                    _isCheck = value;
                    onPropertyChanged(new PropertyChangedEventArgs("isCheck"));
                }
            }

            public double width
            {
                get { return _width; }
                set
                {
                    _width = value;
                    onPropertyChanged(new PropertyChangedEventArgs("width"));
                    // Height follows width at a fixed 0.6658 ratio, e.g. width 150 gives height
                    // 99.87; this setter is the only place height changes.
                    height = _width * 0.6658;
                }
            }
         
            public double height
            {
                get { return _height; }
                private set
                {
                    _height = value;
                    onPropertyChanged(new PropertyChangedEventArgs("height"));
                }
            }

            public int id { get; private set; }
            public string filePath { get; private set; }

            /// <summary>
            /// The thumbnail is the same file name with an m_ prefix in the same directory, looked
            /// up under the cache folder; an empty path leaves image null.
            /// </summary>
            public Image(int id, string filePath)
                : base()
            {
                this.id = id;
                this.filePath = filePath;

                if (!string.IsNullOrEmpty(filePath))
                {
                    string name = Path.GetFileName(filePath);
                    string path = Path.GetDirectoryName(filePath);

                    string key = string.Format("{0}/m_{1}", path, name);
                    string localPath = System.Environment.CurrentDirectory + "/cache" + key;
                    if (File.Exists(localPath))
                    {
                        image = new BitmapImage(new Uri(localPath));
                    }
                    else
                    {
                        // When not cached, the thumbnail is downloaded to localPath and assigned
                        // in the callback; the image setter raises PropertyChanged so the bound
                        // view updates after the download ends.
                        WebRequest.SysSourceRequest.DownloadThumbnailsAsync(key, localPath, img => this.image = img);
                    }
                }
            }
        }

        /// <summary>
        /// Small loading animation shown in the bottom border only while a further page is being
        /// appended.
        /// </summary>
        GifImage gifImage = new GifImage(Application.GetResourceStream(new Uri("/Resources/loading.gif", UriKind.Relative)).Stream);
        ObservableCollection<ImageGroup> datas = new ObservableCollection<ImageGroup>();

        public PhotoUploadPage()
        {
            InitializeComponent();

            gifImage.Width = 100;
            gifImage.Height = 20;
            gifImage.Visibility = System.Windows.Visibility.Collapsed;
            borderBottom.Child = gifImage;

            this.Loaded += this.PhotoUploadPage_Loaded;

            scroll.ScrollChanged += this.Scroll_ScrollChanged;

            items.ItemsSource = datas;
        }

        private void PhotoUploadPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Resets the filters on each load; clearing an existing date raises
            // SelectedDateChanged, whose handler binds page 1, so Bind is called here only when no
            // date needed clearing.
            cbBefore.IsChecked = cbAfter.IsChecked = false;

            if (dpStartDate.SelectedDate != null)
            {
                dpStartDate.SelectedDate = null;
            }
            else
            {
                Bind(pageIndex: 1);
            }
        } 

        private void gifStart()
        {
            gifImage.Visibility = System.Windows.Visibility.Visible;
            gifImage.StartAnimate();
        }

        private void gifStop()
        {
            gifImage.Visibility = System.Windows.Visibility.Collapsed;
            gifImage.StopAnimate();
        }

        /// <summary>
        /// With no date the range is open (null, null); with a date it is the whole day, or [day,
        /// day+14h) when before is checked, or [day+14h, next day) when after is checked.
        /// </summary>
        private void Bind(int pageIndex, bool more = false)
        {
            if (dpStartDate.SelectedDate != null)
            {
                DateTime day = dpStartDate.SelectedDate.Value.Date;
                DateTime dtStart = day, dtEnd = day.AddDays(1);

                if (cbBefore.IsChecked == true)
                {
                    dtEnd = day.AddHours(14);
                }
                else if (cbAfter.IsChecked == true)
                {
                    dtStart = day.AddHours(14);
                }
                Bind(dtStart, dtEnd, pageIndex, more);
            }
            else
            {
                Bind(null, null, pageIndex, more);
            }
        }

        /// <summary>
        /// more = true appends the next page under the small animation; otherwise the full overlay
        /// is shown and the list is cleared and scrolled to the top.
        /// </summary>
        private async void Bind(DateTime? start, DateTime? end, int pageIndex, bool more)
        {
            try
            {
                if (more)   gifStart();
                else    App.mainWindow.LoadingShow("加载中");
               
                CallMulDataResult<Activity_Albums> model = await App.admin.ActivityImageList(start, end, pageIndex, 20);

                App.mainWindow.LoadingHide();
                gifStop();

                if (!more)
                {
                    scroll.ScrollToHome();
                    datas.Clear();
                }

                foreach (var item in model.datas)
                {
                    // Six thumbnails share the width left after 80 units of margin, e.g. a page
                    // 980 wide gives width 150 each.
                    Image img = new Image(item.id, item.file_path) { width = (this.ActualWidth - 80) / 6 };

                    // Only the last group is compared, so equal keys merge only when items arrive
                    // in create_time order; a key that recurs later starts a new group.
                    if (datas.Count > 0)
                    {
                        ImageGroup old = datas.Last();
                        if (old.key == GetKey(item.create_time.Value))
                        {
                            old.images.Add(img);

                            continue;
                        }
                    }

                    ImageGroup group = new ImageGroup(item.create_time.Value);
                    group.images.Add(img);
                    datas.Add(group);
                }

                // New items arrive unchecked, so the select-all box is recomputed against the
                // grown list.
                CheckBox_Click(null, null);

                // With totalCount 45, page 2 leaves 40 loaded and sets the tag to 3; page 3 brings
                // 45 and sets -1, which hides the bottom border and stops further loads.
                if (datas.Sum(p => p.images.Count) < model.totalCount)
                {
                    scroll.Tag = pageIndex + 1;
                    borderBottom.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    scroll.Tag = -1;
                    borderBottom.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception err)
            {
                // Both indicators are hidden because either one may have been shown depending on
                // more.
                App.mainWindow.LoadingHide();
                gifStop();
                // A failed page can be fetched again by the next scroll to the bottom.
                if (more) scroll.Tag = pageIndex;
                MessageBox.Show(err.Message, "加载失败", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Applies the select-all state to every loaded image, including groups scrolled out of
        /// view.
        /// </summary>
        private void cbAllCheck_Click(object sender, RoutedEventArgs e)
        {
            bool isCheck = cbAllCheck.IsChecked == true;
            foreach (ImageGroup group in datas)
            {
                foreach (Image img in group.images)
                    img.isCheck = isCheck;
            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            int checkedCount = datas.Sum(p => p.images.Count(i => i.isCheck));
            // Requiring checkedCount > 0 keeps select-all unchecked when the list is empty.
            cbAllCheck.IsChecked = (checkedCount > 0 && checkedCount == datas.Sum(p => p.images.Count));
        }

        /// <summary>
        /// Fires for any scroll or resize; loading happens only at the bottom and only with a
        /// positive page number in the tag, and Convert.ToInt32 turns a null tag into 0.
        /// </summary>
        private void Scroll_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (scroll.VerticalOffset >= scroll.ScrollableHeight)
            {
                int nextPage = Convert.ToInt32(scroll.Tag);
                if (nextPage > 0)
                {
                    // No further page is fetched until this one ends and sets the next.
                    scroll.Tag = 0;
                    Bind(nextPage, true);
                }
            }
        }

        /// <summary>
        /// Gathers the ids of all checked images across groups, drops duplicates and asks for
        /// confirmation before the server call.
        /// </summary>
        private async void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            List<int> keys = new List<int>();
            foreach (ImageGroup group in datas)
            {
                keys.AddRange(group.images.Where(p => p.isCheck).Select(p => p.id));
            }

            int[] ids = keys.Distinct().ToArray();

            if (ids.Length > 0)
            {
                bool? isOk = MessageConfirmDialog.Show("删除图片", string.Format("确认删除选择的{0}张图片吗？", ids.Length));
                if (isOk == true)
                {
                    try
                    {
                        App.mainWindow.LoadingShow("提交中");
                        
                        CallDataResult<int> model = await App.admin.DeleteActivityImage(ids);

                        App.mainWindow.LoadingHide();

                        // The count shown is the one the server reports, which may differ from the
                        // number selected; the list reloads from page 1 only when at least one was
                        // deleted.
                        MessageDialog.Show("删除成功", string.Format("成功删除{0}张图片！", model.data));
                        if (model.data > 0)    Bind(pageIndex: 1);
                    }
                    catch(Exception err)
                    {
                        App.mainWindow.LoadingHide();
                        MessageBox.Show(err.Message, "删除失败", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }

        private void btnTop_Click(object sender, RoutedEventArgs e)
        {
            scroll.ScrollToHome();
        }

        /// <summary>
        /// Upload itself is done by PhotoUploadDialog; the list reloads from page 1 only when that
        /// dialog returns true.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "图片文件|*.bmp;*.jpeg;*.jpg;*.gif;*.png";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                bool? isOK = new PhotoUploadDialog(dialog.FileNames).ShowDialog();

                if (isOK == true)  Bind(pageIndex: 1);
            }
        }

        private void dpStartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            Bind(pageIndex: 1);
        }

        /// <summary>
        /// The two half-day boxes exclude each other; without a selected date no reload happens,
        /// and the choice takes effect on the next date selection.
        /// </summary>
        private void cbBefore_Click(object sender, RoutedEventArgs e)
        {
            if (cbBefore.IsChecked == true)
                cbAfter.IsChecked = false;

            if (dpStartDate.SelectedDate != null)
            {
                Bind(pageIndex: 1);
            }
        }

        private void cbAfter_Click(object sender, RoutedEventArgs e)
        {
            if (cbAfter.IsChecked == true)
                cbBefore.IsChecked = false;

            if (dpStartDate.SelectedDate != null)
            {
                Bind(pageIndex: 1);
            }
        }

        /// <summary>
        /// Unlike the thumbnail, the full image path is the file path itself under the cache
        /// folder; on a miss the overlay stays up until the download callback shows the dialog,
        /// titled with the image id.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Image img = (Image)((System.Windows.Controls.Image)sender).DataContext;

            string localPath = System.Environment.CurrentDirectory + "/cache" + img.filePath;
            if (File.Exists(localPath))
            {
                BitmapImage bitmapImg = new BitmapImage(new Uri(localPath));

                ImageShowDialog.Show(img.id.ToString(), bitmapImg);
            }
            else
            {
                App.mainWindow.LoadingShow("加载中");

                WebRequest.SysSourceRequest.DownloadImageAsync(img.filePath, localPath, imageFromWeb =>
                {
                    App.mainWindow.LoadingHide();

                    ImageShowDialog.Show(img.id.ToString(), imageFromWeb);
                });
            }
        }

        /// <summary>
        /// Must stay in step with the ImageGroup key formula, or no item would ever match the last
        /// group and each would start its own group.
        /// </summary>
        private static int GetKey(DateTime dateTime)
        {
            DateTime h14 = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, 14, 0, 0);

            return int.Parse(string.Format("{0:yyyyMMdd}00", dateTime)) + (dateTime < h14 ? 0 : 1);
        }
    }
}
