/*
 * Binds the native call that releases an event token handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzEventToken
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzEventToken_Free")]
    internal static extern void Free(IntPtr eventToken);
}
