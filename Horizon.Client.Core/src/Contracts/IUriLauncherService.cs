/*
 * Opens a Uri; unescape defaults to true, so a plain call passes true.
 */
using System;

namespace Horizon.Client.Contracts
{
    public interface IUriLauncherService
    {
        void Launch(Uri uri, bool unescape = true);
    }
}
