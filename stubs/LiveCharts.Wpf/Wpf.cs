// Stand-in for LiveCharts.Wpf 0.9 (the WPF controls of the LiveCharts chart library), which no package registry serves here.
// Only what SoltaTix uses: a CartesianChart holding ColumnSeries and an X Axis with Labels, with a custom DataTooltip
// (IChartTooltip) and ChartLegend (IChartLegend). It draws plain columns: one slot per X position, heights scaled to the
// largest Y, the axis labels under the slots; hovering a column fills the tooltip with that point and shows it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

namespace LiveCharts.Wpf
{
    public interface IChartTooltip : INotifyPropertyChanged
    {
        TooltipData Data { get; set; }
        TooltipSelectionMode? SelectionMode { get; set; }
    }

    public interface IChartLegend : INotifyPropertyChanged
    {
        List<SeriesViewModel> Series { get; set; }
    }

    /// <summary>What the tooltip shows: the hovered points.</summary>
    public class TooltipData
    {
        public List<DataPointViewModel> Points { get; set; }
    }

    public class DataPointViewModel
    {
        public SeriesViewModel Series { get; set; }
        public ChartPoint ChartPoint { get; set; }
    }

    /// <summary>A series as the legend and tooltip show it.</summary>
    public class SeriesViewModel
    {
        public string Title { get; set; }
        public Brush Fill { get; set; }
    }

    public class ColumnSeries : FrameworkElement
    {
        public static readonly DependencyProperty ValuesProperty = DependencyProperty.Register("Values", typeof(IEnumerable), typeof(ColumnSeries), new PropertyMetadata(null, OnValuesChanged));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(ColumnSeries), new PropertyMetadata(null, CartesianChart.OnPartChanged));
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(ColumnSeries), new PropertyMetadata(null, CartesianChart.OnPartChanged));

        public IEnumerable Values { get { return (IEnumerable)GetValue(ValuesProperty); } set { SetValue(ValuesProperty, value); } }
        public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
        public Brush Fill { get { return (Brush)GetValue(FillProperty); } set { SetValue(FillProperty, value); } }

        private static void OnValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var series = (ColumnSeries)d;
            if (e.OldValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.OldValue).CollectionChanged -= series.Values_CollectionChanged;
            if (e.NewValue is INotifyCollectionChanged) ((INotifyCollectionChanged)e.NewValue).CollectionChanged += series.Values_CollectionChanged;
            CartesianChart.OnPartChanged(d, e);
        }

        private void Values_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            (Parent as CartesianChart)?.Redraw();
        }
    }

    public class Axis : FrameworkElement
    {
        public static readonly DependencyProperty LabelsProperty = DependencyProperty.Register("Labels", typeof(IList<string>), typeof(Axis), new PropertyMetadata(null, CartesianChart.OnPartChanged));

        public IList<string> Labels { get { return (IList<string>)GetValue(LabelsProperty); } set { SetValue(LabelsProperty, value); } }
    }

    public class CartesianChart : UserControl
    {
        public static readonly DependencyProperty DataTooltipProperty = DependencyProperty.Register("DataTooltip", typeof(UserControl), typeof(CartesianChart), new PropertyMetadata(null, OnDataTooltipChanged));
        public static readonly DependencyProperty ChartLegendProperty = DependencyProperty.Register("ChartLegend", typeof(UserControl), typeof(CartesianChart), new PropertyMetadata(null, OnChartLegendChanged));

        private static readonly Brush[] palette = { Brushes.DodgerBlue, Brushes.OrangeRed, Brushes.Gold, Brushes.SlateGray };
        private const double labelHeight = 20;

        private readonly DockPanel root = new DockPanel();
        private readonly Canvas plot = new Canvas { Background = Brushes.Transparent, ClipToBounds = true };
        private readonly Popup popup = new Popup { Placement = PlacementMode.Mouse, AllowsTransparency = true };

        public CartesianChart()
        {
            root.Children.Add(plot);
            Content = root;
            // Series and axes are not in the visual tree; as logical children they take the chart's DataContext,
            // so their bindings resolve.
            Loaded += (s, e) =>
            {
                foreach (FrameworkElement part in Series.Cast<FrameworkElement>().Concat(AxisX))
                    if (part.Parent == null) AddLogicalChild(part);
                Redraw();
            };
            plot.SizeChanged += (s, e) => Redraw();
        }

        /// <summary>
        /// A plain list with no change notification, so series added or removed after loading are
        /// not drawn until the next redraw; in LiveCharts, Series is a SeriesCollection dependency
        /// property that can be bound and replaced, and the chart updates when it changes.
        /// </summary>
        public List<ColumnSeries> Series { get; } = new List<ColumnSeries>();
        public List<Axis> AxisX { get; } = new List<Axis>();
        public UserControl DataTooltip { get { return (UserControl)GetValue(DataTooltipProperty); } set { SetValue(DataTooltipProperty, value); } }
        public UserControl ChartLegend { get { return (UserControl)GetValue(ChartLegendProperty); } set { SetValue(ChartLegendProperty, value); } }

        internal static void OnPartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((d as FrameworkElement)?.Parent as CartesianChart)?.Redraw();
        }

        private static void OnDataTooltipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((CartesianChart)d).popup.Child = (UIElement)e.NewValue;
        }

        private static void OnChartLegendChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var chart = (CartesianChart)d;
            if (e.OldValue != null) chart.root.Children.Remove((UIElement)e.OldValue);
            if (e.NewValue == null) return;
            DockPanel.SetDock((UIElement)e.NewValue, Dock.Right);
            chart.root.Children.Insert(0, (UIElement)e.NewValue);
            chart.Redraw();
        }

        internal void Redraw()
        {
            plot.Children.Clear();
            var series = Series.Select((s, i) => new
            {
                View = new SeriesViewModel { Title = s.Title, Fill = s.Fill ?? palette[i % palette.Length] },
                Points = (s.Values ?? new object[0]).Cast<object>().Select((v, n) => Charting.Map(v, n)).ToList(),
            }).ToList();
            var legend = ChartLegend as IChartLegend;
            if (legend != null) legend.Series = series.Select(s => s.View).ToList();

            // Only the labels of the first X axis are drawn, and no Y axis appears at all;
            // LiveCharts draws its axes with separators and creates default axes when none are
            // given.
            var labels = AxisX.Count > 0 ? AxisX[0].Labels : null;
            var points = series.SelectMany(s => s.Points).ToList();
            int slots = Math.Max(labels == null ? 0 : labels.Count, points.Select(p => (int)p.X + 1).DefaultIfEmpty(0).Max());
            double height = plot.ActualHeight - labelHeight;
            if (slots == 0 || height <= 0) return;
            double max = points.Select(p => p.Y).DefaultIfEmpty(0).Max();
            if (max <= 0) max = 1;
            double slot = plot.ActualWidth / slots, barWidth = slot * 0.8 / series.Count;

            for (int i = 0; i < series.Count; i++)
            {
                foreach (var point in series[i].Points)
                {
                    // A negative value gives a bar of zero height, unlike LiveCharts, which draws
                    // the column below zero.
                    var bar = new Rectangle { Width = barWidth, Height = Math.Max(0, point.Y) / max * height, Fill = series[i].View.Fill };
                    Canvas.SetLeft(bar, point.X * slot + slot * 0.1 + i * barWidth);
                    Canvas.SetTop(bar, height - bar.Height);
                    var data = new TooltipData { Points = new List<DataPointViewModel> { new DataPointViewModel { Series = series[i].View, ChartPoint = point } } };
                    bar.MouseEnter += (s, e) => ShowTooltip(data);
                    bar.MouseLeave += (s, e) => popup.IsOpen = false;
                    // Bars appear at once; LiveCharts animates them unless animations are
                    // disabled.
                    plot.Children.Add(bar);
                }
            }
            for (int i = 0; labels != null && i < labels.Count; i++)
            {
                var text = new TextBlock { Text = labels[i], Width = slot, TextAlignment = TextAlignment.Center };
                Canvas.SetLeft(text, i * slot);
                Canvas.SetTop(text, height);
                plot.Children.Add(text);
            }
        }

        private void ShowTooltip(TooltipData data)
        {
            var tooltip = DataTooltip as IChartTooltip;
            if (tooltip == null) return;
            tooltip.SelectionMode = TooltipSelectionMode.OnlySender;
            tooltip.Data = data;
            popup.IsOpen = true;
        }
    }
}
