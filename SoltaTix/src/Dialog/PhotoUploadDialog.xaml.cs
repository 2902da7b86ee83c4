/*
 * Collects image files and uploads them, showing progress for each photo. datas holds one
 * invisible placeholder Photo at index 0, followed by the real photos. Every upload and count
 * skips that first entry. Each Photo.Upload calls App.admin.Upload and reports its result to
 * uploadComplete. Once the number of completions reaches the number of real photos, uploadComplete
 * shows how many succeeded and closes the dialog. Value exposes that success count afterwards.
 */
namespace SoltaTix.Dialog
{
    using DAL.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Threading;

    /// <summary>
    /// 照片上传
    /// </summary>
    public partial class PhotoUploadDialog : BaseDialog
    {
        /// <summary>
        /// Row model for one picture. Its setters raise change notifications so the delete button,
        /// progress bar and progress value update in the bound list.
        /// </summary>
        public class Photo : NotifyProperty
        {
            public string fileName { get; private set; }
            public BitmapImage image { get; private set; }
            Visibility _showDelete = Visibility.Visible;
            public Visibility showDelete { get { return _showDelete; } private set { _showDelete = value; onPropertyChanged(new PropertyChangedEventArgs("showDelete")); } }
            Visibility _showProgress = Visibility.Collapsed;
            public Visibility showProgress { get { return _showProgress; } set { _showProgress = value; onPropertyChanged(new PropertyChangedEventArgs("showProgress")); } }
            /// <summary>
            /// The placeholder, built with a null or empty name, is Hidden rather than Collapsed,
            /// so it still takes up its layout slot.
            /// </summary>
            public Visibility visible { get; private set; }
            double _progressValue;
            public double progressValue { get { return _progressValue; } private set { _progressValue = value; onPropertyChanged(new PropertyChangedEventArgs("progressValue")); } }
            public Photo(string fileName)
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    this.visible = Visibility.Visible;
                    this.fileName = fileName;
                    // Uri requires an absolute path here, which the file dialog's names provide.
                    this.image = new BitmapImage(new Uri(fileName));
                }
                else
                    this.visible = Visibility.Hidden;
            }
            public void Upload(Action<bool> uploadComplete)
            {
                // While uploading, the delete button is removed and the progress indicator shown,
                // so the row can no longer be deleted.
                showDelete = Visibility.Collapsed;
                showProgress = Visibility.Visible;
                // Progress is a percentage of bytes sent. For example, 512 of 2048 bytes gives 25.
                App.admin.Upload(fileName, (sender, e) => progressValue = e.BytesSent * 100 / e.TotalBytesToSend, result =>
                {
                    // A result status above zero counts as success. Anything else still counts as
                    // a completion.
                    uploadComplete(result.status > 0);
                });
            }
        }
        ObservableCollection<Photo> datas = new ObservableCollection<Photo>();
        public PhotoUploadDialog(string[] fileNames)
        {
            this.InitializeComponent();
            // The placeholder must be first, because the upload loop starts at 1 and the total
            // subtracts 1.
            datas.Add(new Photo(null));
            foreach (var fileName in fileNames)
                datas.Add(new Photo(fileName));
            items.ItemsSource = datas;
        }
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            // More than one entry means at least one real photo exists besides the placeholder.
            if (datas.Count > 1)
            {
                // Adding is disabled during uploads because uploadComplete compares completions
                // with the list size when each result arrives.
                btnUpload.IsEnabled = false;
                btnAddPhoto.IsEnabled = false;
                for (int i = 1; i < datas.Count; i++)
                    datas[i].Upload(uploadComplete);
            }
        }

        private void btnAddPhoto_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Filter = "图片文件|*.bmp;*.jpeg;*.jpg;*.gif;*.png";
            ofd.RestoreDirectory = true;
            ofd.Multiselect = true;
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                foreach (string fileName in ofd.FileNames)
                {
                    // Skips files already listed. The placeholder's null name never matches a
                    // chosen file.
                    if (datas.Select(p => p.fileName).Contains(fileName))
                        continue;
                    datas.Add(new Photo(fileName));
                }
            }
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            // The delete button's DataContext is the Photo row it sits in.
            var data = (sender as FrameworkElement).DataContext as Photo;
            datas.Remove(data);
        }

        /// <summary>
        /// Completion counters shared by all uploads. They are changed with Interlocked so
        /// simultaneous completions are not lost.
        /// </summary>
        int count = 0, successCount = 0;
        void uploadComplete(bool success)
        {
            if (success)
                Interlocked.Increment(ref successCount);
            Interlocked.Increment(ref count);
            // Excludes the placeholder. With three photos, datas.Count is 4 and total is 3, so the
            // summary appears on the third completion.
            int total = datas.Count - 1;
            int c = Thread.VolatileRead(ref count);
            if (c >= total)
            {
                MessageBox.Show("成功上传" + Thread.VolatileRead(ref successCount) + "张图片！");
                DialogResult = true;
            }
        }
        /// <summary>
        /// Number of uploads that reported success, readable after the dialog closes.
        /// </summary>
        public int Value { get { return successCount; } }
    }
}
