using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Horizon.Client.SDK;

namespace Horizon.Client.Converters;

public class HorizonTlsVersionToIntConverter : IValueConverter
{
    /// <summary>
    /// The value must be a boxed HorizonTlsVersion.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var type = value.GetType();
        return (int)(HorizonTlsVersion)value;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var intValue = (int)value;

        // Values at or below TlsV11 map to TlsV11, TlsV12 maps to itself, and anything else maps to
        // TlsV13.
        if (intValue <= (int)HorizonTlsVersion.TlsV11)
        {
            return HorizonTlsVersion.TlsV11;
        }
        else if (intValue == (int)HorizonTlsVersion.TlsV12)
        {
            return HorizonTlsVersion.TlsV12;
        }

        return HorizonTlsVersion.TlsV13;
    }
}
