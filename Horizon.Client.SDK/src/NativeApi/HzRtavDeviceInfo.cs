/*
 * Binds the native functions that release and read device-info records from clientSdkCPrimitive.
 * The release calls use DllImport, and the two text getters use LibraryImport with
 * ReturnConstStringMarshaller.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Marshalling;

internal static partial class HzRtavDeviceInfo
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRtavDeviceInfo_Free")]
    internal static extern void Free(IntPtr info);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRtavDeviceInfo_FreeList")]
    internal static extern void FreeList(IntPtr list);

    /// <summary>
    /// Both getters take the same opaque pointer and return managed strings through the marshaller.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzRtavDeviceInfo_GetName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetName(IntPtr info);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzRtavDeviceInfo_GetId", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetId(IntPtr info);
}
