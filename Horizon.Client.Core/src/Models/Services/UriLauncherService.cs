/*
 * Opens a URI through the Open extension and passes the unescape flag through unchanged.
 */
namespace Horizon.Client.Models.Services;

using System;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

public class UriLauncherService : IUriLauncherService
{
    public void Launch(Uri uri, bool unescape = true)
    {
        uri.Open(unescape);
    }
}
