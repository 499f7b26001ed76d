using System.Runtime.InteropServices;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// An owned engine session handle, freed when released.
/// </summary>
internal class HorizonSessionHandle() : SafeHandle(IntPtr.Zero, true)
{
    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
        HzSession.Free(handle);
        return true;
    }
}
