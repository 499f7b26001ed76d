/*
 * Bindings for a native client updater. Create yields the handle that every other call takes, and
 * Free releases it. Connect takes a url, Install takes an installPath, and Search, Download and
 * Abort take only the handle. These calls return one-byte bools marshalled with U1.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzClientUpdater
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Create")]
    internal static extern IntPtr Create();

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Free")]
    internal static extern void Free(IntPtr updater);

    /// <summary>
    /// The delegate is marshalled to a function pointer, so the caller must keep a managed
    /// reference to it for as long as native code may call it. Otherwise the garbage collector can
    /// collect the delegate.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_AddEventHandler")]
    internal static extern IntPtr AddEventHandler(IntPtr updater, HorizonCdsEventDelegate eventCallbackFunc, IntPtr userData);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Connect")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Connect(IntPtr updater, string url);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Search")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Search(IntPtr updater);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Download")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Download(IntPtr updater);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Install")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Install(IntPtr updater, string installPath);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzClientUpdater_Abort")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool Abort(IntPtr updater);
}
