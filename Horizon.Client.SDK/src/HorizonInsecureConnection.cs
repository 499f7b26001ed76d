/*
 * Wraps a cloned native connection handle; Proceed passes the decision to continue to native code
 * and returns its result, and disposal frees the clone.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// SSL Connection which is not secure
/// </summary>
public class HorizonInsecureConnection : HorizonObject, IHorizonInsecureConnection
{
    public HorizonInsecureConnection(nint handle) : base(HzConnection.Clone(handle)) { }

    public bool Proceed()
    {
        return HzConnection.Proceed(Handle);
    }

    protected override void DisposeHandle()
    {
        HzConnection.Free(Handle);
    }
}
