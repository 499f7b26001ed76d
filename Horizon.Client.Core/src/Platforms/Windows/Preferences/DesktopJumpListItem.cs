/*
 * Jump list entry for a desktop entitlement, restored from stored attributes or built from a live
 * server; both paths fall back to desktop.ico under Assets when no icon path is given, and the
 * server path encodes user, domain, protocol and layout into the view link.
 */
using System;
using System.IO;
using System.Xml.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Windows.Contracts;
using Microsoft.AspNetCore.WebUtilities;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class DesktopJumpListItem : IJumpListItem
{
    private static string desktopDefaultIconWithPath;

    public string Name { get; }

    public string Arguments { get; }

    public string IconPath { get; }

    static DesktopJumpListItem()
    {
        desktopDefaultIconWithPath = System.IO.Path.Combine(System.IO.Path.Combine(AppContext.BaseDirectory, "Assets"),"desktop.ico");
    }

    public DesktopJumpListItem(XElement preference)
    {
        Name = preference.GetAttributeValue<string>("DesktopName");
        Arguments = preference.GetAttributeValue<string>("DesktopArguments");
        IconPath = preference.GetAttributeValue<string>("JumpListIconPath");
        if(string.IsNullOrEmpty(IconPath))
            IconPath = desktopDefaultIconWithPath;
    }
    public DesktopJumpListItem(IServer server, string entitlementName, string entitlementId, string protocol, string desktopLayout, string iconPath)
    {
        Name = entitlementName;
        Arguments = BuildArguments(server, entitlementId, protocol, desktopLayout);
        IconPath = string.IsNullOrEmpty(iconPath)? desktopDefaultIconWithPath : iconPath;
    }

    private string BuildArguments(IServer server, string entitlementId, string protocol, string desktopLayout)
    {
        // Any missing piece of the server connection yields empty arguments instead of a link.
        if (server == null || server.ServerConnection == null || server.Uri == null || server.Uri.Host == null)
        {
            return "";
        }

        // A user name that ParseSAMAccountName cannot split is used as is, together with the
        // connection's DomainName.
        if(!server.ServerConnection.UserName.ParseSAMAccountName(out var userName, out var domain))
        {
            userName = server.ServerConnection.UserName;
            domain = server.ServerConnection.DomainName;
        }
        var arguments = "";
        if (!string.IsNullOrEmpty(domain))
            arguments = QueryHelpers.AddQueryString(arguments, "domainName", domain);
        if(!string.IsNullOrEmpty(protocol))
            arguments = QueryHelpers.AddQueryString(arguments, "desktopProtocol", protocol);
        // Domain and protocol are added only when non-empty, layout always; for domain CORP,
        // protocol BLAST and layout Fullscreen this gives
        // "?domainName=CORP&desktopProtocol=BLAST&desktopLayout=Fullscreen".
        arguments = QueryHelpers.AddQueryString(arguments, "desktopLayout", desktopLayout);
        return server.ServerPreference.Uri.BuildViewUri(userName, entitlementId, arguments);
    }
}
