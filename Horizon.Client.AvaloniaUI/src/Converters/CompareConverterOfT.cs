using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Horizon.Client.Converters;

/// <summary>
/// True when the value compares to <see cref="Value"/> with the sign of <see cref="Result"/>
/// (1 greater, 0 equal, -1 less).
/// </summary>
public class CompareConverter<T> : IValueConverter
{
    public T? Value { get; set; }

    public int Result { get; set; } = 1;

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Math.Sign(Comparer<T>.Default.Compare((T)value, Value!)) == Result;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
