/*
 * Produces true only when every bound value equals the first one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;

namespace Horizon.Client.Converters;

public class ObjectEqualityToBooleanConverter : IMultiValueConverter
{
    public object Convert(IList<object> values, System.Type targetType, object parameter, CultureInfo culture)
    {
        // Fewer than two values, or any null value, yields false.
        if (values?.Count() < 2 || values.Any(v => v is null))
            return false;

        // Each value's Equals is called against the first value, so [1, 1, 2] gives false.
        return !values.Any(v => !v.Equals(values[0]));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
}
