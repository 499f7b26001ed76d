/*
 * P/Invoke bindings over a native certificate handle in clientSdkCPrimitive. DER bytes are exposed
 * as a size plus a data pointer, so a reader copies GetDERSize bytes starting at GetDERData.
 * GGetX509 returns a separate pointer, and Clone and Free let a wrapper hold and release its own
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzCertificate
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_GetDERSize")]
    internal static extern int GetDERSize(IntPtr hzCertificate);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_GetDERData")]
    internal static extern IntPtr GetDERData(IntPtr hzCertificate);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_GetX509")]
    internal static extern IntPtr GetX509(IntPtr hzCertificate);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_Clone")]
    internal static extern IntPtr Clone(IntPtr hzCertificate);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_Free")]
    internal static extern void Free(IntPtr hzCertificate);

    /// <summary>
    /// MarshalAs U1 reads a one-byte bool; without it the default marshalling would read a
    /// four-byte BOOL.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificate_IsPinRequired")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsPinRequired(IntPtr hzCertificate);
}
