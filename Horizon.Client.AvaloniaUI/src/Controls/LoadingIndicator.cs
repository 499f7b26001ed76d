using Avalonia;
using Avalonia.Controls.Primitives;

namespace Horizon.Client.Controls;

/// <summary>
/// Shows that work is going on while it is active.
/// </summary>
public class LoadingIndicator : TemplatedControl
{
    public static readonly StyledProperty<bool> IsActiveProperty =
        AvaloniaProperty.Register<LoadingIndicator, bool>(nameof(IsActive));

    public bool IsActive
    {
        get => GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }
}
