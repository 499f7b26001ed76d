/*
 * Bindings for building a native folder redirection setting. Create returns the handle that every
 * later call needs. Shared folders are added one at a time, removable access is set, and Free
 * releases the handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static class HzFolderRedirSetting
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzFolderRedirSetting_Create")]
    internal static extern IntPtr Create();

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzFolderRedirSetting_Free")]
    internal static extern IntPtr Free(IntPtr setting);

    /// <summary>
    /// Folder paths cross as narrow LPStr strings, not UTF-16.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzFolderRedirSetting_AddSharedFolder", CharSet = CharSet.Ansi)]
    internal static extern IntPtr AddSharedFolder(IntPtr setting, [MarshalAs(UnmanagedType.LPStr)] string folder);

    /// <summary>
    /// value has no MarshalAs, so it uses the default four-byte BOOL marshalling, unlike the U1
    /// returns elsewhere.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzFolderRedirSetting_SetAllowAccessRemovable")]
    internal static extern IntPtr SetAllowAccessRemovable(IntPtr setting, bool value);
}
