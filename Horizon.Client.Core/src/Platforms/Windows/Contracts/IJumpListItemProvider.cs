namespace Horizon.Client.Platforms.Windows.Contracts;

/// <summary>
/// The recent servers, desktops and applications kept in the preferences for the jump list.
/// </summary>
public interface IJumpListItemProvider
{
    IEnumerable<IJumpListItem> BrokerJumpList { get; set; }

    IEnumerable<IJumpListItem> DesktopJumpList { get; set; }

    IEnumerable<IJumpListItem> ApplicationJumpList { get; set; }
}
