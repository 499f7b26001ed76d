using System;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Horizon.Client.Automation.Peers;

namespace Horizon.Client.Controls;

/// <summary>
/// A list of screens of which any number may be picked.
/// </summary>
public class ScreenPicker : ListBox
{
    public ScreenPicker()
    {
        SelectionMode = SelectionMode.Multiple | SelectionMode.Toggle;
    }

    protected override Type StyleKeyOverride => typeof(ListBox);

    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) =>
        new ScreenPickerItem();

    protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey) =>
        NeedsContainer<ScreenPickerItem>(item, out recycleKey);

    protected override AutomationPeer OnCreateAutomationPeer() => new ScreenPickerAutomationPeer(this);
}
