/*
 * Turns an enum value into its localized display name using the IStringLocalizer resolved from the
 * Prism container. ConvertBack maps a display string back to the matching enum member.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Localization;
using Prism.Ioc;

namespace Horizon.Client.Converters;

public class EnumToLocalizeStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }

        var valueType = value.GetType();
        if (!valueType.IsEnum)
        {
            // Any input that is not an enum throws instead of being shown.
            throw new InvalidOperationException();
        }

        var localizer = ContainerLocator.Current.Resolve<IStringLocalizer>();
        if (localizer == null)
        {
            return null;
        }

        return localizer.GetDisplayName(value, valueType);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var localizer = ContainerLocator.Current.Resolve<IStringLocalizer>();

        // Returns the first member of targetType whose localized name equals the value's string
        // form. If no member matches, the input is returned unchanged.
        foreach (var enumValue in Enum.GetValues(targetType))
        {
            if (localizer.GetDisplayName(enumValue, targetType) == value?.ToString())
            {
                return enumValue;
            }
        }

        return value;
    }
}
