/*
 * Abstract base that gives derived models a PropertyChanged event and a protected helper to raise
 * it.
 */
namespace DAL.Model
{
    public abstract class NotifyProperty : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void onPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            // Copying the delegate first keeps a handler removed on another thread from nulling it
            // between check and call.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, args);
        }
    }

}
