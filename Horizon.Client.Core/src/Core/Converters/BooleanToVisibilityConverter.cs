/*
 * Two value converters that map bool to bool: the first passes the value through, the second
 * negates it, and each ConvertBack applies the same mapping as its Convert.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace Horizon.Client.Core.Converters
{
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-bool value fall through to false, in both directions.
            if (value is bool)
            {
                bool visibility = (bool)value;
                return visibility ? true : false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool visibility = (bool)value;
                return visibility ? true : false;
            }

            return false;
        }
    }

    public class InverseBooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-bool value fall through to true, the opposite default of the plain
            // converter.
            if (value is bool)
            {
                bool visibility = (bool)value;
                return visibility ? false : true;
            }

            return true;
        }

        /// <summary>
        /// Negation is its own inverse, so ConvertBack can reuse the mapping from Convert.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool visibility = (bool)value;
                return visibility ? false : true;
            }

            return true;
        }
    }
}
