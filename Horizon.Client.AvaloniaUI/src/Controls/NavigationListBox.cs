using Avalonia.Controls;

namespace Horizon.Client.Controls;

/// <summary>
/// The list of navigation entries of a settings side bar.
/// </summary>
public class NavigationListBox : ListBox
{
    protected override Control CreateContainerForItemOverride(object? item, int index, object? recycleKey) =>
        new NavigationListBoxItem();

    protected override bool NeedsContainerOverride(object? item, int index, out object? recycleKey) =>
        NeedsContainer<NavigationListBoxItem>(item, out recycleKey);
}
