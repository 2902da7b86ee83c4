/*
 * Display models for lesson booking: CoachHorseItem groups the bookable lessons of one horse, and
 * each CoachHorsePriceItem carries a lesson's price, ids and date plus its selection state and
 * head image. A new price item shows the shared check image. Calling setForbidden blocks
 * selection, swaps in the forbidden image, then tries to show a cached or downloaded thumbnail
 * instead.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.ComponentModel;
using System.Windows;
using DAL.Model;
namespace SoltaTix.Pages
{
    public class CoachHorseItem//课程马匹，包含一个马匹所能购买的课程
    {
        public string name { get; set; }
        public string gradeName { get; set; }
        public CoachHorsePriceItem[] prices { get; set; }
        public SolidColorBrush background { get; set; }
    }
    public class CoachHorsePriceItem : NotifyProperty//课程
    {
        /// <summary>
        /// Loaded once and shared by every instance; the constructor and setForbidden assign these
        /// rather than creating new images.
        /// </summary>
        private static BitmapImage forbiddenImage = new BitmapImage(new Uri("pack://application:,,,/Resources/Forbidden.png"));
        private static BitmapImage checkImage = new BitmapImage(new Uri("pack://application:,,,/Resources/Horseshoe.png"));

        private BitmapImage _headImage;
        private bool _isCheck;
        public decimal price { get; set; }
        public string priceName
        {
            get
            {
                return price.ToString("") + "元";
            }
        }
        public int projectId { get; set; }
        public string name { get; set; }
        public ProjectTypes type { get; set; }//课程类型

        public decimal maxBalanceRate { get; set; }//最大可扣除余额比例
        public DateTime date { get; set; }
        public int timeId { get; set; }
        public int priceId { get; set; }
        /// <summary>
        /// 课时背景色
        /// </summary>
        public SolidColorBrush background { get; set; }
        /// <summary>
        /// 显示的图片
        /// </summary>
        public BitmapImage headImage
        {
            get
            {
                return _headImage;
            }
            private set
            {
                _headImage = value;
                this.onPropertyChanged(new PropertyChangedEventArgs("headImage"));
            }
        }
        /// <summary>
        /// 是否显示马蹄
        /// </summary>
        public bool isCheck
        {
            get
            {
                return _isCheck;
            }
            set
            {
                // Once forbidden, writes are ignored, so the item keeps whatever selection it had.
                if (forbidden)
                    return;
                _isCheck = value;
                // Notifies visible rather than isCheck because visible is derived from isCheck and
                // must refresh.
                this.onPropertyChanged(new PropertyChangedEventArgs("visible"));
            }
        }
        /// <summary>
        /// 马匹状态不允许
        /// </summary>
        public bool forbidden { get; private set; }
        /// <summary>
        /// 是否显示边框
        /// </summary>
        public Visibility visible
        {
            get
            {
                return (isCheck || forbidden) ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// 禁止被点击
        /// </summary>
        public void setForbidden(string headUrl)
        {
            // Assigns the field directly, so no change notification is raised for the forbidden
            // image; only a later thumbnail set through the property notifies.
            forbidden = true;
            this._headImage = forbiddenImage;
            if (!string.IsNullOrEmpty(headUrl))
            {
                var fileName = System.IO.Path.GetFileName(headUrl);
                var pathName = System.IO.Path.GetDirectoryName(headUrl);
                // The thumbnail uses the file name with an m_ prefix in the same directory, e.g.
                // x.png becomes m_x.png; the cache path puts that under the current directory plus
                // /cache.
                headUrl = string.Format("{0}/m_{1}", pathName, fileName);
                var filePath = Environment.CurrentDirectory + "/cache" + headUrl;
                if (System.IO.File.Exists(filePath))
                {
                    headImage = new BitmapImage(new Uri(filePath));
                }
                else
                {
                    // On a cache miss the download runs asynchronously; the callback replaces the
                    // image only when one is returned, so a failed download leaves the forbidden
                    // image.
                    WebRequest.SysSourceRequest.DownloadThumbnailsAsync(headUrl, filePath, (img) => { if (img != null) this.headImage = img; });
                }
            }
            
        }
        public CoachHorsePriceItem()
        {
            this._headImage = checkImage;
        }
    }
}
