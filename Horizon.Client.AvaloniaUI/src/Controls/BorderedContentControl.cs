using Avalonia;
using Avalonia.Controls;

namespace Horizon.Client.Controls;

/// <summary>
/// Content inside a border whose width and margin are set apart from the control's own.
/// </summary>
public class BorderedContentControl : ContentControl
{
    public static readonly StyledProperty<double> BorderWidthProperty =
        AvaloniaProperty.Register<BorderedContentControl, double>(nameof(BorderWidth), double.NaN);

    public static readonly StyledProperty<Thickness> BorderMarginProperty =
        AvaloniaProperty.Register<BorderedContentControl, Thickness>(nameof(BorderMargin));

    public double BorderWidth
    {
        get => GetValue(BorderWidthProperty);
        set => SetValue(BorderWidthProperty, value);
    }

    public Thickness BorderMargin
    {
        get => GetValue(BorderMarginProperty);
        set => SetValue(BorderMarginProperty, value);
    }
}
