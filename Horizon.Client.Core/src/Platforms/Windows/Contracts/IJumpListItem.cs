namespace Horizon.Client.Platforms.Windows.Contracts;

/// <summary>
/// A saved jump-list entry: the title shown, the launch arguments and the icon.
/// </summary>
public interface IJumpListItem
{
    string Name { get; }

    string Arguments { get; }

    string IconPath { get; }
}
