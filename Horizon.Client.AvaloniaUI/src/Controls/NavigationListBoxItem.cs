using Avalonia.Controls;

namespace Horizon.Client.Controls;

public class NavigationListBoxItem : ListBoxItem
{
}
