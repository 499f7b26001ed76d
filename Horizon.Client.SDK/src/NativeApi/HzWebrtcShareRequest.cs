/*
 * Reads a native WebRTC share request through its handle: two one-byte flags and a token handle,
 * plus a separate free call for that token.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;

internal static class HzWebrtcShareRequest {
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareRequest_GetSilent")]
	[return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool GetSilent( /* HzWebrtcShareRequest */ nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareRequest_GetRequireReconnect")]
	[return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool GetRequireReconnect( /* HzWebrtcShareRequest */ nint context);

    /// <summary>
    /// The token comes back as a raw handle, and FreeToken is the release entry point declared for
    /// handles of that kind.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareRequest_GetToken")]
    internal static extern nint GetToken( /* HzWebrtcShareRequest */ nint context);

    [DllImport("clientSdkCPrimitive", EntryPoint= "HzWebrtcShareRequestToken_Free")]
    internal static extern void FreeToken( /* HzWebrtcShareRequestToken */ nint token);
}
