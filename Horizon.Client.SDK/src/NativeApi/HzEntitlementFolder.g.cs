namespace Horizon.Client.SDK.NativeApi;

using System;
using SysCom = System.Runtime.InteropServices;

internal static partial class HzEntitlementFolder
{
    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_Clone")]
    internal static extern nint Clone(nint entitlementFolder);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_Free")]
    internal static extern void Free(nint entitlementFolder);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_FreeList")]
    internal static extern void FreeList(nint list);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_GetName", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetName(nint entitlementFolder);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_GetColorType")]
    internal static extern uint GetColorType(nint entitlementFolder);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzEntitlementFolder_IsFavorite")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static extern bool IsFavorite(nint entitlementFolder);
}
