/*
 * Bindings over a native certificate collection: Count gives its size and GetCertificate returns
 * an entry by int index. GetX509Chain returns a chain pointer, and Free is declared to return an
 * IntPtr, unlike HzCertificate.Free.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzCertificates
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificates_GetCount")]
    internal static extern int Count(IntPtr certificates);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificates_GetCertificate")]
    internal static extern IntPtr GetCertificate(IntPtr certificates, int index);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificates_GetX509Chain")]
    internal static extern IntPtr GetX509Chain(IntPtr certificates);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificates_Free")]
    internal static extern IntPtr Free(IntPtr certificates);
}
