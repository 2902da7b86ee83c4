/*
 * Holds one coach's booking data: account id, nickname, head image URL, the loaded head image and
 * a TimeInfo array. Only headImage raises PropertyChanged, so a bound view updates when the image
 * is set after creation; changes to the other auto-properties are not announced.
 */
namespace DAL.Model
{
    public class DailyCoachBooksResult : System.ComponentModel.INotifyPropertyChanged
    {
        public int accountid
        {
            get;
            set;
        }

        public string nickname
        {
            get;
            set;
        }

        public string headurl
        {
            get;
            set;
        }

        System.Windows.Media.Imaging.BitmapImage _headImage;
        public System.Windows.Media.Imaging.BitmapImage headImage
        {
            get
            {
                return _headImage;
            }
            set
            {
                _headImage = value;
                // Raised even when the same image is assigned again, because there is no equality
                // check.
                onPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("headImage"));
            }
        }

        public TimeInfo[] times
        {
            get;
            set;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // With no subscribers the event is null, so this check avoids a
            // NullReferenceException.
            if (PropertyChanged!=null)
            {
                PropertyChanged(this, args);
            }
        }
    }

    
}
