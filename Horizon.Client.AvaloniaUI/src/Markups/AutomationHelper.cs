using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.LogicalTree;

namespace Horizon.Client.Markups;

/// <summary>
/// Gives a control the name screen readers announce. The same text is shown as the header of the
/// headered control (a group box or a card) that holds the control, unless that has a header of
/// its own.
/// </summary>
public static class AutomationHelper
{
    public static readonly AttachedProperty<string?> HeaderProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("Header", typeof(AutomationHelper));

    public static readonly AttachedProperty<string?> CardHeaderProperty =
        AvaloniaProperty.RegisterAttached<Control, string?>("CardHeader", typeof(AutomationHelper));

    static AutomationHelper()
    {
        HeaderProperty.Changed.AddClassHandler<Control>(OnHeaderChanged);
        CardHeaderProperty.Changed.AddClassHandler<Control>(OnHeaderChanged);
    }

    public static string? GetHeader(Control element) => element.GetValue(HeaderProperty);

    public static void SetHeader(Control element, string? value) => element.SetValue(HeaderProperty, value);

    public static string? GetCardHeader(Control element) => element.GetValue(CardHeaderProperty);

    public static void SetCardHeader(Control element, string? value) => element.SetValue(CardHeaderProperty, value);

    private static void OnHeaderChanged(Control control, AvaloniaPropertyChangedEventArgs e)
    {
        AutomationProperties.SetName(control, e.NewValue as string);
        ShowInHost(control, e.OldValue);
        control.AttachedToLogicalTree -= OnAttachedToLogicalTree;
        control.AttachedToLogicalTree += OnAttachedToLogicalTree;
    }

    private static void OnAttachedToLogicalTree(object? sender, LogicalTreeAttachmentEventArgs e)
    {
        if (sender is Control control)
        {
            ShowInHost(control, null);
        }
    }

    private static void ShowInHost(Control control, object? oldHeader)
    {
        // A header the host got from here earlier is replaced; one it has of its own is kept.
        if (control.Parent is HeaderedContentControl host && (host.Header is null || Equals(host.Header, oldHeader)))
        {
            host.SetCurrentValue(HeaderedContentControl.HeaderProperty, GetHeader(control) ?? GetCardHeader(control));
        }
    }
}
