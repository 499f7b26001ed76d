using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

namespace Horizon.Client.Controls;

/// <summary>
/// Holds the brush an icon is drawn with when it differs from the inherited foreground.
/// </summary>
public static class IconControl
{
    public static readonly AttachedProperty<IBrush?> ForegroundProperty =
        AvaloniaProperty.RegisterAttached<Control, IBrush?>("Foreground", typeof(IconControl));

    public static IBrush? GetForeground(Control element) => element.GetValue(ForegroundProperty);

    public static void SetForeground(Control element, IBrush? value) => element.SetValue(ForegroundProperty, value);
}
