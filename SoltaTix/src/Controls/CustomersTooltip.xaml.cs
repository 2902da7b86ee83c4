/*
 * Chart tooltip for LiveCharts. The chart sets Data for the points under the cursor, and the
 * control's XAML binds to it because the DataContext is the control itself.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using LiveCharts;
using LiveCharts.Wpf;
using DAL;

namespace SoltaTix.Controls
{
    /// <summary>
    /// Interaction logic for CustomersTooltip.xaml
    /// </summary>
    public partial class CustomersTooltip : UserControl, IChartTooltip
    {
        private TooltipData _data;
        
        public event PropertyChangedEventHandler PropertyChanged;

        public CustomersTooltip()
        {
            InitializeComponent();
            DataContext = this;
        }

        public TooltipData Data
        {
            get { return _data; }
            set
            {
                _data = value;
                // The name passed must match the property name, or bindings to Data will not
                // refresh when the chart hands over new point data.
                OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// This auto-property raises no change notification, so bindings to it won't see later
        /// changes.
        /// </summary>
        public TooltipSelectionMode? SelectionMode { get; set; }

        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
