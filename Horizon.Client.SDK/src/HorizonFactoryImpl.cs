/*
 * The factory that HorizonFactory's holder is built with: each method wraps a native handle in the
 * matching SDK class. Entitlements clone the handle unless ownsHandle is true, while folders
 * always clone it. SetDefault on HorizonFactory can swap in a different factory.
 */
namespace Horizon.Client.SDK;

internal class HorizonFactoryImpl : IHorizonFactory
{
    public IHorizonServer CreateServer(Uri uri)
    {
        return new HorizonServer(uri);
    }

    /// <summary>
    /// With ownsHandle true, the caller's handle passes to the entitlement, which frees it on
    /// disposal.
    /// </summary>
    public IHorizonEntitlement CreateEntitlement(IntPtr handle, bool ownsHandle)
    {
        return new HorizonEntitlement(handle, ownsHandle);
    }

    public IHorizonEntitlementFolder CreateEntitlementFolder(IntPtr handle)
    {
        return new HorizonEntitlementFolder(handle);
    }

    public IHorizonRemoteContext CreateRemoteContext(IntPtr handle, IHorizonSession session)
    {
        return new HorizonRemoteContext(handle, session);
    }

    public IHorizonSession CreateSession(IntPtr handle)
    {
        return new HorizonSession(handle);
    }

    public IHorizonStorageDrive CreateStorageDrive(nint handle)
    {
        return new HorizonStorageDrive(handle);
    }

    public IHorizonPluginInfo CreatePluginInfo(nint handle)
    {
        return new HorizonPluginInfo(handle);
    }
}
