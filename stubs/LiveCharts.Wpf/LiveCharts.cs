// Stand-in for LiveCharts 0.9 (the core of the LiveCharts.Wpf chart library), which no package registry serves here.
// Only what SoltaTix uses: ChartValues<T>, Mappers.Xy<T>().X(..).Y(..), Charting.For<T>(mapper), TooltipSelectionMode
// and ChartPoint. A mapper registered with Charting.For turns each value of a series into its X and Y.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using LiveCharts.Configurations;

namespace LiveCharts
{
    /// <summary>The values of one series; the chart redraws when the collection changes.</summary>
    public class ChartValues<T> : ObservableCollection<T>
    {
    }

    /// <summary>Global mappers, one per value type.</summary>
    public static class Charting
    {
        private static readonly Dictionary<Type, object> configs = new Dictionary<Type, object>();

        public static void For<T>(object config)
        {
            configs[typeof(T)] = config;
        }

        /// <summary>Maps a value through the mapper registered for its type.</summary>
        internal static ChartPoint Map(object value, int index)
        {
            object config;
            if (value == null || !configs.TryGetValue(value.GetType(), out config) || !(config is IPointMapper))
                throw new InvalidOperationException("No mapper is registered with Charting.For for " + (value == null ? "null" : value.GetType().FullName));
            return ((IPointMapper)config).Map(value, index);
        }
    }

    /// <summary>One plotted value: its position and the object it came from.</summary>
    public class ChartPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public object Instance { get; set; }
    }

    public enum TooltipSelectionMode
    {
        OnlySender,
    }
}

namespace LiveCharts.Configurations
{
    internal interface IPointMapper
    {
        ChartPoint Map(object value, int index);
    }

    public static class Mappers
    {
        public static CartesianMapper<T> Xy<T>()
        {
            return new CartesianMapper<T>();
        }
    }

    public class CartesianMapper<T> : IPointMapper
    {
        private Func<T, int, double> x;
        private Func<T, double> y;

        /// <summary>X from the value and its index in the series.</summary>
        public CartesianMapper<T> X(Func<T, int, double> predicate)
        {
            x = predicate;
            return this;
        }

        public CartesianMapper<T> Y(Func<T, double> predicate)
        {
            y = predicate;
            return this;
        }

        ChartPoint IPointMapper.Map(object value, int index)
        {
            return new ChartPoint { X = x((T)value, index), Y = y((T)value), Instance = value };
        }
    }
}
