/*
 * Caps a bound sequence at the number of items given by the converter parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace Horizon.Client.Converters;

public class ItemsLimiterConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The parameter must be a string. With "3", only the first three items are taken. A
        // non-numeric parameter passes the value through unchanged.
        if (int.TryParse((string)parameter, out var count))
        {
            return ((IEnumerable<object>)value).Take(count);
        }

        return value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }
}
