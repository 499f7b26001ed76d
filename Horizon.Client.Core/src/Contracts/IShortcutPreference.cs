/*
 * Links a launch item id to its shortcut paths, backed by an XElement preference node.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace Horizon.Client.Contracts
{
    public interface IShortcutPreference
    {
        XElement Preference { get; }

        string LaunchItemID { get; }

        List<string> ShortcutPaths { get; set; }
    }
}
