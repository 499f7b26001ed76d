/*
 * Builds a native WebRTC share result through P/Invoke: Create returns a handle, SetPermission and
 * SetToken fill it, and Free releases it.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzWebrtcShareResult {
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareResult_Create")]
    internal static extern nint Create();

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareResult_Free")]
    internal static extern void Free(  /* HzWebrtcShareResult */ nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareResult_SetPermission")]
    internal static extern void SetPermission( /* HzWebrtcShareResult */ nint context, HorizonSharingPermission permissions);

    /// <summary>
    /// Per the parameter comment, token is a handle of the kind HzWebrtcShareRequest.GetToken
    /// returns, passed as an opaque pointer-sized value.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareResult_SetToken")]
    internal static extern void SetToken( /* HzWebrtcShareResult */ nint context, /* HzWebrtcShareRequestToken */ nint token);
}
