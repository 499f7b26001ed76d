/*
 * Declares the native create and free entry points for a host object built from a context handle.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;

internal static class HzRemoteHost {
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteHost_Create")]
    internal static extern nint Create(nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzRemoteHost_Free")]
    internal static extern void Free(nint host);
}
