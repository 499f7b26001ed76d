/*
 * Returns the Uri with its path replaced by /broker/xml, keeping the scheme, host, port and the
 * rest.
 */
using System;

namespace Horizon.Client.Platforms.Macos.Extensions
{
    public static class UriExtensionsMac
    {
    public static string GetLegacyServerUrl(this Uri @this)
    {
        return new UriBuilder(@this)
        {
            Path = "/broker/xml"
        }.Uri.OriginalString;
    }
    }
}
