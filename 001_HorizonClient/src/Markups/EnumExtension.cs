using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Localization;
using Prism.Ioc;

namespace Horizon.Client.Markups;

/// <summary>
/// The values of an enum type, to list them. A value is also found by its display name, so a
/// selection bound through EnumToLocalizeStringConverter is shown too.
/// </summary>
public class EnumExtension(Type type)
{
    public Type Type { get; set; } = type;

    public IList ProvideValue(IServiceProvider serviceProvider) => new Values(Type);

    private class Values(Type type) : List<object>(Enum.GetValues(type).Cast<object>()), IList
    {
        int IList.IndexOf(object? value) => FindIndex(item => item.Equals(value) ||
            value is string name && name == ContainerLocator.Current.Resolve<IStringLocalizer>().GetDisplayName(item, type));
    }
}
