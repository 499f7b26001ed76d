using Avalonia;
using Avalonia.Controls.Primitives;

namespace Horizon.Client.Controls;

/// <summary>
/// A setting card: a header with an optional line of more text on the left, the content on the
/// right.
/// </summary>
public class CardControl : HeaderedContentControl
{
    public static readonly StyledProperty<object?> MoreContentProperty =
        AvaloniaProperty.Register<CardControl, object?>(nameof(MoreContent));

    public object? MoreContent
    {
        get => GetValue(MoreContentProperty);
        set => SetValue(MoreContentProperty, value);
    }
}
