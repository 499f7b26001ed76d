/*
 * Wraps a native remote-host handle created from the context's handle; this object owns that
 * handle and frees it on disposal.
 */
namespace Horizon.Client.SDK;

using Horizon.Client.SDK.NativeApi;

public partial class HorizonRemoteHost(IHorizonRemoteContext remoteContext) : HorizonObject(
    HzRemoteHost.Create(remoteContext.Handle),
    ownsHandle: true), IHorizonRemoteHost
{
    /// <summary>
    /// Forwards both values unchanged to ResizeViewOverride.
    /// </summary>
    public void ResizeView(int width, int height)
        => ResizeViewOverride(width, height);

    public void AttachWindow(nint attachWindowXID) {
        
    }

    protected override void DisposeHandle()
        => HzRemoteHost.Free(Handle);
}
