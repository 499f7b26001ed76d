using System.Collections.Generic;

namespace Horizon.Client.SDK;

/// <summary>
/// Maps a launch item id to the paths of its shortcuts.
/// </summary>
public class HorizonShortcuts : Dictionary<string, List<string>>
{
}
