/*
 * Base resource dictionary that stores each key's brush in both a light and a dark theme
 * dictionary, so which brush a lookup gets depends on the theme variant.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;

namespace Horizon.Client.Toolkit.Themes;

public abstract class VariableColorDictionary<T>
    : ResourceDictionary
    where T : VariableColorDictionary<T>
{
    private readonly ResourceDictionary light = [];
    private readonly ResourceDictionary dark = [];

    public VariableColorDictionary()
    {
        // Registering both dictionaries in the constructor means they already exist before any
        // AddColor call fills them.
        ThemeDictionaries.Add(ThemeVariant.Default, light);
        ThemeDictionaries.Add(ThemeVariant.Dark, dark);
    }

    protected void AddColor(string key, string lightColor, string darkColor)
    {
        light.Add(key, new ImmutableSolidColorBrush(Color.Parse(lightColor)));
        dark.Add(key, new ImmutableSolidColorBrush(Color.Parse(darkColor)));
    }
}
