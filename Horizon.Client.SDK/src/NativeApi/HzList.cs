/*
 * Bindings over a native list: Create, Append, Length and index-based GetData. Foreach calls
 * ProcessDataFunc for each element with a caller-supplied userData pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzList
{
    /// <summary>
    /// A delegate passed directly into Foreach stays alive for that call. Its bool return uses the
    /// default four-byte BOOL marshalling.
    /// </summary>
    internal delegate bool ProcessDataFunc(IntPtr data, IntPtr userData);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzList_Create")]
    internal static extern IntPtr Create();

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzList_Foreach")]
    internal static extern void Foreach(IntPtr list, ProcessDataFunc func, IntPtr userData);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzList_Length")]
    internal static extern int Length(IntPtr list);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzList_GetData")]
    internal static extern IntPtr GetData(IntPtr list, int index);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzList_Append")]
    internal static extern IntPtr Append(IntPtr list, IntPtr data);
}
