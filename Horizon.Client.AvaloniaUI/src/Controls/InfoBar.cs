using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Horizon.Client.Controls;

public enum InfoBarSeverity
{
    Informational,
    Attention,
    Error,
}

public enum InfoBarAdaptiveStrategy
{
    Horizontal,
    Vertical,
}

/// <summary>
/// A message bar with an icon, a title, a message and an action area, shown while it is open.
/// </summary>
public class InfoBar : TemplatedControl
{
    public static readonly StyledProperty<InfoBarSeverity> SeverityProperty =
        AvaloniaProperty.Register<InfoBar, InfoBarSeverity>(nameof(Severity));

    public static readonly StyledProperty<InfoBarAdaptiveStrategy> AdaptiveStrategyProperty =
        AvaloniaProperty.Register<InfoBar, InfoBarAdaptiveStrategy>(nameof(AdaptiveStrategy));

    public static readonly StyledProperty<bool> IsOpenProperty =
        AvaloniaProperty.Register<InfoBar, bool>(nameof(IsOpen), true);

    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<InfoBar, string?>(nameof(Title));

    public static readonly StyledProperty<string?> MessageProperty =
        AvaloniaProperty.Register<InfoBar, string?>(nameof(Message));

    public static readonly StyledProperty<object?> ActionButtonProperty =
        AvaloniaProperty.Register<InfoBar, object?>(nameof(ActionButton));

    public static readonly StyledProperty<object?> IconSourceProperty =
        AvaloniaProperty.Register<InfoBar, object?>(nameof(IconSource));

    public static readonly StyledProperty<bool> IsIconVisibleProperty =
        AvaloniaProperty.Register<InfoBar, bool>(nameof(IsIconVisible), true);

    public static readonly StyledProperty<double> IconWidthProperty =
        AvaloniaProperty.Register<InfoBar, double>(nameof(IconWidth), double.NaN);

    public static readonly StyledProperty<double> IconHeightProperty =
        AvaloniaProperty.Register<InfoBar, double>(nameof(IconHeight), double.NaN);

    public static readonly StyledProperty<Thickness> IconMarginProperty =
        AvaloniaProperty.Register<InfoBar, Thickness>(nameof(IconMargin));

    public static readonly StyledProperty<IBrush?> IconForegroundProperty =
        AvaloniaProperty.Register<InfoBar, IBrush?>(nameof(IconForeground));

    public static readonly StyledProperty<IBrush?> TitleForegroundProperty =
        AvaloniaProperty.Register<InfoBar, IBrush?>(nameof(TitleForeground));

    public static readonly StyledProperty<IBrush?> MessageForegroundProperty =
        AvaloniaProperty.Register<InfoBar, IBrush?>(nameof(MessageForeground));

    public InfoBarSeverity Severity
    {
        get => GetValue(SeverityProperty);
        set => SetValue(SeverityProperty, value);
    }

    public InfoBarAdaptiveStrategy AdaptiveStrategy
    {
        get => GetValue(AdaptiveStrategyProperty);
        set => SetValue(AdaptiveStrategyProperty, value);
    }

    public bool IsOpen
    {
        get => GetValue(IsOpenProperty);
        set => SetValue(IsOpenProperty, value);
    }

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string? Message
    {
        get => GetValue(MessageProperty);
        set => SetValue(MessageProperty, value);
    }

    public object? ActionButton
    {
        get => GetValue(ActionButtonProperty);
        set => SetValue(ActionButtonProperty, value);
    }

    public object? IconSource
    {
        get => GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public bool IsIconVisible
    {
        get => GetValue(IsIconVisibleProperty);
        set => SetValue(IsIconVisibleProperty, value);
    }

    public double IconWidth
    {
        get => GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public double IconHeight
    {
        get => GetValue(IconHeightProperty);
        set => SetValue(IconHeightProperty, value);
    }

    public Thickness IconMargin
    {
        get => GetValue(IconMarginProperty);
        set => SetValue(IconMarginProperty, value);
    }

    public IBrush? IconForeground
    {
        get => GetValue(IconForegroundProperty);
        set => SetValue(IconForegroundProperty, value);
    }

    public IBrush? TitleForeground
    {
        get => GetValue(TitleForegroundProperty);
        set => SetValue(TitleForegroundProperty, value);
    }

    public IBrush? MessageForeground
    {
        get => GetValue(MessageForegroundProperty);
        set => SetValue(MessageForegroundProperty, value);
    }
}
