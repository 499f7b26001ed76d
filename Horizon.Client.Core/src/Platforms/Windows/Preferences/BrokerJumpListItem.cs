/*
 * Jump list entry for a server itself; the stored form keeps only name and arguments, and every
 * instance reports the same server.ico under the Assets folder of the application's base
 * directory, resolved once in the static constructor.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class BrokerJumpListItem : IJumpListItem
{
    private static string serverDefaultIconWithPath;

    public string Name { get; }

    public string Arguments { get; }

    public string IconPath => serverDefaultIconWithPath;

    static BrokerJumpListItem()
    {
        serverDefaultIconWithPath = Path.Combine(Path.Combine(AppContext.BaseDirectory, "Assets"), "server.ico");
    }

    public BrokerJumpListItem(XElement preference)
    {
        Name = preference.GetAttributeValue<string>("BrokerName");
        Arguments = preference.GetAttributeValue<string>("BrokerArguments");
    }

    public BrokerJumpListItem(IServer server)
    {
        Name = server.Name;
        Arguments = BuildArguments(server);
    }

    private string BuildArguments(IServer server)
    {
        // Points at the server with no user, entitlement or extra query.
        return server.ServerPreference.Uri.BuildViewUri(null, null, null);
    }
}
