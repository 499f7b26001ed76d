using System;
using System.Collections;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Localization;
using Prism.Ioc;

namespace Horizon.Client.Markups;

/// <summary>
/// The display names of an enum type's values, to list them; a selection is bound to them
/// through EnumToLocalizeStringConverter.
/// </summary>
public class EnumExtension(Type type)
{
    public Type Type { get; set; } = type;

    public IList ProvideValue(IServiceProvider serviceProvider) =>
        ContainerLocator.Current.Resolve<IStringLocalizer>().GetDisplayNames(Type);
}
