/*
 * Builds a bindable project item whose id, name, image URL and price are fixed at construction. It
 * fills headImage from a local cache file, or starts a download to that file when none exists.
 * Both headImage and isCheck report changes through onPropertyChanged, so bound views pick up a
 * late image or a toggled selection. WorkTime is a separate plain time-slot record.
 */
using Common;
using DAL;
using System;
using System.Windows.Media.Imaging;
using WebRequest;
using System.ComponentModel;

namespace DAL.Model
{
    public class ProjectItemInfo : NotifyProperty
    {
        BitmapImage _headImage = null;
        public long id { get; private set; }
        public string name { get; private set; }
        public string headUrl { get; private set; }
        public decimal price { get; private set; }
        /// <summary>
        /// The private setter is the only way to assign the image, and it reports a change on every
        /// assignment, even when the same image is set again.
        /// </summary>
        public BitmapImage headImage
        {
            get { return _headImage; }
            private set
            {
                _headImage = value;
                onPropertyChanged(new PropertyChangedEventArgs("headImage"));
            }
        }
        bool _isCheck = false;

        public ProjectItemInfo(long id, string name, string headUrl, decimal price)
        {
            this.id = id;
            this.name = name;
            this.headUrl = headUrl;
            this.price = price;
            // A null or empty headUrl skips both the cache lookup and the download, so headImage
            // stays null.
            if (!string.IsNullOrEmpty(headUrl))
            {
                // headUrl is appended straight after "/cache", so "/img/a.png" maps to the current
                // directory plus "/cache/img/a.png". The same path is both checked here and used
                // as the download target.
                string path = Environment.CurrentDirectory + "/cache" + headUrl;
                if (System.IO.File.Exists(path))
                {
                    headImage = new BitmapImage(new Uri(path));
                }
                else
                {
                    // The callback assigns the delivered image through the private setter, so a
                    // change notification fires whenever the callback runs.
                    WebRequest.SysSourceRequest.DownloadImageAsync(headUrl, path, (res) =>
                    {
                        headImage = res;
                    });
                }
            }
        }

        /// <summary>
        /// A change is reported on every assignment, including one that does not change the value.
        /// </summary>
        public bool isCheck
        {
            get { return _isCheck; }
            set
            {
                _isCheck = value;
                onPropertyChanged(new PropertyChangedEventArgs("isCheck"));
            }
        }
    }
    /// <summary>
    /// The internal setters let only this assembly fill a slot; code outside it can read the slot
    /// but cannot change it.
    /// </summary>
    public class WorkTime
    {
        public DateTime startTime { get; internal set; }
        public DateTime endTime { get; internal set; }
        /// <summary>
        /// 时段是否已预约
        /// </summary>
        public bool appointment { get; internal set; }
    }
}
