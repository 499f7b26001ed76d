/*
 * Jump list entry for an application entitlement, either restored from stored attributes or built
 * from a live server; the server form's arguments are a view link from the server preference URI
 * with user, entitlement id and an optional domain query.
 */
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Microsoft.AspNetCore.WebUtilities;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class ApplicationJumpListItem : IJumpListItem
{
    public string Name { get; }

    public string Arguments { get; }

    public string IconPath { get; }

    public ApplicationJumpListItem(XElement preference)
    {
        Name = preference.GetAttributeValue<string>("ApplicationName");
        Arguments = preference.GetAttributeValue<string>("ApplicationArguments");
        IconPath = preference.GetAttributeValue<string>("JumpListIconPath");
    }

    public ApplicationJumpListItem(IServer server, string entitlementName, string entitlementId, string iconPath)
    {
        Name = entitlementName;
        Arguments = BuildArguments(server, entitlementId);
        IconPath = iconPath;
    }

    private string BuildArguments(IServer server, string entitlementId)
    {
        // ParseSAMAccountName splits the connection's user name into user and domain; when it
        // fails, the raw user name and the connection's DomainName are used instead.
        if (!server.ServerConnection.UserName.ParseSAMAccountName(out var userName, out var domain))
        {
            userName = server.ServerConnection.UserName;
            domain = server.ServerConnection.DomainName;
        }

        var arguments = "";
        // The domain is added only when non-empty: domain CORP gives "?domainName=CORP", otherwise
        // an empty string reaches BuildViewUri.
        if (!string.IsNullOrEmpty(domain))
            arguments = QueryHelpers.AddQueryString(arguments, "domainName", domain);

        return server.ServerPreference.Uri.BuildViewUri(userName, entitlementId, arguments);
    }
}
