using System;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Horizon.Client.Automation.Peers;

namespace Horizon.Client.Controls;

public class ScreenPickerItem : ListBoxItem
{
    public static readonly StyledProperty<string?> ScreenLabelProperty =
        AvaloniaProperty.Register<ScreenPickerItem, string?>(nameof(ScreenLabel));

    /// <summary>
    /// The name screen readers announce for the screen.
    /// </summary>
    public string? ScreenLabel
    {
        get => GetValue(ScreenLabelProperty);
        set => SetValue(ScreenLabelProperty, value);
    }

    protected override Type StyleKeyOverride => typeof(ListBoxItem);

    protected override AutomationPeer OnCreateAutomationPeer() => new ScreenPickerItemAutomationPeer(this);
}
