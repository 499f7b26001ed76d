/*
 * Declares one creation method per SDK wrapper type. A server is built from a Uri, and every other
 * object from a native handle; a remote context also takes its session.
 */
using System;

namespace Horizon.Client.SDK;

public interface IHorizonFactory
{
    IHorizonServer CreateServer(Uri uri);
    IHorizonEntitlement CreateEntitlement(IntPtr handle, bool ownsHandle);
    IHorizonEntitlementFolder CreateEntitlementFolder(IntPtr handle);
    IHorizonRemoteContext CreateRemoteContext(IntPtr handle, IHorizonSession session);
    IHorizonSession CreateSession(IntPtr handle);
    IHorizonStorageDrive CreateStorageDrive(IntPtr handle);
    IHorizonPluginInfo CreatePluginInfo(IntPtr handle);
}
