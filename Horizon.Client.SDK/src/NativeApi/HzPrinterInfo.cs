/*
 * Binds the native printer-info functions of clientSdkCPrimitive, all of which act on opaque
 * native pointers. Free, FreeList and the flag calls use DllImport, and the name getter uses
 * source-generated LibraryImport.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Marshalling;

internal static partial class HzPrinterInfo
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_Free")]
    internal static extern void Free(IntPtr entitlement);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_FreeList")]
    internal static extern void FreeList(IntPtr list);

    /// <summary>
    /// Both flag readers treat the native result as one byte, so any nonzero byte becomes true.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_IsDefault")]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool IsDefault(IntPtr printerInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_IsSelected")]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool IsSelected(IntPtr printerInfo);

    /// <summary>
    /// isSelected carries no MarshalAs, so DllImport passes it with its default bool marshalling.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_SetSelected")]
    internal static extern void SetSelected(IntPtr printerInfo, bool isSelected);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzPrinterInfo_GetName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetName(IntPtr printerInfo);

}
