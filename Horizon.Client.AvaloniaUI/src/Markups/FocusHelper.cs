using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Horizon.Client.Markups;

/// <summary>
/// Focuses a control each time it is loaded into a window.
/// </summary>
public static class FocusHelper
{
    public static readonly AttachedProperty<bool> IsAutoFocusedProperty =
        AvaloniaProperty.RegisterAttached<Control, bool>("IsAutoFocused", typeof(FocusHelper));

    static FocusHelper()
    {
        IsAutoFocusedProperty.Changed.AddClassHandler<Control>(OnIsAutoFocusedChanged);
    }

    public static bool GetIsAutoFocused(Control element) => element.GetValue(IsAutoFocusedProperty);

    public static void SetIsAutoFocused(Control element, bool value) => element.SetValue(IsAutoFocusedProperty, value);

    private static void OnIsAutoFocusedChanged(Control control, AvaloniaPropertyChangedEventArgs e)
    {
        control.Loaded -= OnLoaded;
        if (e.NewValue is true)
        {
            control.Loaded += OnLoaded;
            if (control.IsLoaded)
            {
                control.Focus();
            }
        }
    }

    private static void OnLoaded(object? sender, RoutedEventArgs e) => (sender as Control)?.Focus();
}
