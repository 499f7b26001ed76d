/*
 * Bindings over a native connection handle: Clone copies it, Free releases it, and Proceed returns
 * a U1 bool, mirroring IHorizonInsecureConnection.Proceed.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzConnection
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzConnection_Clone")]
    internal static extern IntPtr Clone(IntPtr connection);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzConnection_Free")]
    internal static extern void Free(IntPtr connection);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzConnection_Proceed")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Proceed(IntPtr connection);
}
