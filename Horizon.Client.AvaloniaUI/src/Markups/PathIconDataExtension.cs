using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Horizon.Client.Markups;

/// <summary>
/// The icon geometry kept in the application's resources under a key, or null when there is none.
/// </summary>
public class PathIconDataExtension(string key)
{
    public string Key { get; set; } = key;

    public Geometry? ProvideValue(IServiceProvider serviceProvider)
    {
        var application = Application.Current;
        return application is not null && application.TryGetResource(Key, application.ActualThemeVariant, out var value)
            ? value as Geometry
            : null;
    }
}
