using System;

namespace Horizon.Client.Markups;

/// <summary>
/// The values of an enum type, to list them.
/// </summary>
public class EnumExtension(Type type)
{
    public Type Type { get; set; } = type;

    public Array ProvideValue(IServiceProvider serviceProvider) => Enum.GetValues(Type);
}
