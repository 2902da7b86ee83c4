/*
 * Chart legend for LiveCharts. The chart assigns its series view models to Series, and the
 * control's XAML binds to that list because the DataContext is the control itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;

namespace SoltaTix.Controls
{
    /// <summary>
    /// CustomersLegend.xaml 的交互逻辑
    /// </summary>
    public partial class CustomersLegend : UserControl,LiveCharts.Wpf.IChartLegend
    {
        private List<LiveCharts.Wpf.SeriesViewModel> _series;

        public CustomersLegend()
        {
            InitializeComponent();
            this.DataContext = this;
        }

        public List<LiveCharts.Wpf.SeriesViewModel> Series
        {
            get
            {
                return this._series;
            }
            set
            {
                this._series = value;
                // Only replacing the whole list raises this notification, so bound XAML refreshes
                // then; adding to or removing from the same list raises nothing.
                this.OnPropertyChanged("Series");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
