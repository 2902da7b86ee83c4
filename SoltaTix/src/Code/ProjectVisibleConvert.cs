/*
 * Turns an integer count into Visible when it is above zero and Collapsed otherwise, so zero and
 * negatives hide the element.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SoltaTix.Code
{
    public class ProjectVisibleConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or not a boxed int.
            var workers = (int)value;
            return workers > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings work, because converting back always throws.
            throw new NotSupportedException();
        }
    }
}
