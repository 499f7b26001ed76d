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

        // Values at or below Tls map to Tls, Tls11 maps to itself, and anything else maps to
        // Tls12.
        if (intValue <= (int)HorizonTlsVersion.Tls)
        {
            return HorizonTlsVersion.Tls;
        }
        else if (intValue == (int)HorizonTlsVersion.Tls11)
        {
            return HorizonTlsVersion.Tls11;
        }

        return HorizonTlsVersion.Tls12;
    }
}
