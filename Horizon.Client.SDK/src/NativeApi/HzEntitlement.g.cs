namespace Horizon.Client.SDK.NativeApi;

using System;
using System.Collections.Generic;
using SysCom = System.Runtime.InteropServices;

internal static partial class HzEntitlement
{
    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_Clone")]
    internal static extern nint Clone(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_Free")]
    internal static extern void Free(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_FreeList")]
    internal static extern void FreeList(nint list);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetId", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetId(nint entitlement);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetName", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetName(nint entitlement);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetSessionId", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetSessionId(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetConnectionState", ExactSpelling = true)]
    internal static extern HorizonEntitlementConnectionState GetConnectionState(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CanPreLaunch")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CanPreLaunch(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CanLogoff")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CanLogoff(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CanReset")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CanReset(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CanRestart")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CanRestart(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CanAutoConnect")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CanAutoConnect(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_HasRemotableAssests")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool HasRemotableAssests(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsDesktop")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsDesktop(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsApplication")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsApplication(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsApplicationSession")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsApplicationSession(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsCollaboration")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsCollaboration(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsMultiLaunchMode")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsMultiLaunchMode(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetMultiLaunchMode")]
    internal static extern void SetMultiLaunchMode(nint entitlement, bool enabled);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetAppMultiSessionMode")]
    internal static extern HorizonAppMultiSessionMode GetAppMultiSessionMode(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetDesktopLayout")]
    internal static extern HorizonDesktopLayout GetDesktopLayout(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetDesktopLayout")]
    internal static extern void SetDesktopLayout(nint entitlement, HorizonDesktopLayout desktopLayout);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetViewSize")]
    internal static extern HzSize GetViewSize(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetViewSize")]
    internal static extern void SetViewSize(nint entitlement, HzSize size);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetDefaultProtocol")]
    internal static extern HorizonProtocol GetDefaultProtocol(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetSupportedProtocols")]
    internal static extern int GetSupportedProtocols(nint entitlement, HorizonProtocol[] protocols, int size);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetPreferreddProtocol")]
    internal static extern HorizonProtocol GetPreferredProtocol(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetPreferredProtocol")]
    internal static extern void SetPreferredProtocol(nint entitlement, HorizonProtocol protocol);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetRemoteSystemDPI")]
    internal static extern int GetRemoteSystemDPI(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetRemoteSystemDPI")]
    internal static extern void SetRemoteSystemDPI(nint entitlement, int value);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetRemoteResolution")]
    internal static extern HzSize GetRemoteResolution(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetRemoteResolution")]
    internal static extern void SetRemoteResolution(nint entitlement, HzSize value);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetFullResolutionForRetinaEnabled")]
    internal static extern void SetFullResolutionForRetinaEnabled(nint entitlement, bool enabled);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetMonitors")]
    internal static extern int GetMonitors(nint entitlement, int[] monitors, int size);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetMonitors")]
    internal static extern void SetMonitors(nint entitlement, int[] monitors, int num);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetAutoConnectUsbOnStartup")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool GetAutoConnectUsbOnStartup(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAutoConnectUsbOnStartup")]
    internal static extern void SetAutoConnectUsbOnStartup(nint entitlement, bool enabled);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetAutoConnectUsbOnInsert")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool GetAutoConnectUsbOnInsert(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAutoConnectUsbOnInsert")]
    internal static extern void SetAutoConnectUsbOnInsert(nint entitlement, bool enabled);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetFilePathList")]
    internal static extern void SetFilePathList(nint entitlement, nint filePaths);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAppCommandLine")]
    internal static extern void SetAppCommandLine(nint entitlement, string appCmdLine);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAudioOutDevice")]
    internal static extern void SetAudioOutDevice(nint entitlement, string audioOutName, string audioOutId);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsFavorite")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsFavorite(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetFavorite")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern void SetFavorite(nint entitlement, bool value);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetAppPreferredIcon", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetAppPreferredIcon(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetPreferredDesktopLayout")]
    internal static extern HorizonDesktopLayout GetPreferredDesktopLayout(nint entitlement);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetOriginId", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetOriginId(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetSource")]
    internal static extern HorizonEntitlementSource GetSource(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_AddRedirectUrl")]
    internal static extern void AddRedirectUrl(nint entitlement, string url);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetRedirectUrls")]
    internal static extern nint GetRedirectUrls(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_ClearRedirectUrls")]
    internal static extern void ClearRedirectUrls(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetPreferredRemoteSystemDPI")]
    internal static extern int GetPreferredRemoteSystemDPI(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetPreferredRemoteSystemDPI")]
    internal static extern void SetPreferredRemoteSystemDPI(nint entitlement, int value);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetPreferredRemoteResolution")]
    internal static extern HzSize GetPreferredRemoteResolution(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetPreferredRemoteResolution")]
    internal static extern void SetPreferredRemoteResolution(nint entitlement, HzSize value);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetShortcutIconPath")]
    internal static extern nint GetShortcutIconPath(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetJumpListIconWithPath")]
    internal static extern nint GetJumpListIconWithPath(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_CreateShortcuts")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool CreateShortcuts(nint entitlement, HorizonShortcutLocation locations);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAutoConnectUsbDevicesOnInsert")]
    internal static extern void SetAutoConnectUsbDevicesOnInsert(nint entitlement, HorizonUsbDeviceId[] value, int num);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetAutoConnectUsbDevicesOnStartup")]
    internal static extern void SetAutoConnectUsbDevicesOnStartup(nint entitlement, HorizonUsbDeviceId[] value, int num);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsItemInEntitlementFolder")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsItemInEntitlementFolder(nint entitlement, string name);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_GetEntitlementFolders")]
    internal static extern nint GetEntitlementFolders(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_IsFoldersSupported")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsFoldersSupported(nint entitlement);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetLaunchContext")]
    internal static extern void SetLaunchContext(nint entitlement, string launchContext);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlement_SetSamlArtifact", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    internal static partial void SetSamlArtifact(nint entitlement, string saml);
}
