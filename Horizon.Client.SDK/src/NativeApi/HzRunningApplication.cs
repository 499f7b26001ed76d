/*
 * Binds the native running-application functions of clientSdkCPrimitive. Clone, Free and FreeList
 * pass opaque pointers through DllImport, while the name and icon getters use LibraryImport with
 * ReturnConstStringMarshaller.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Marshalling;

internal static partial class HzRunningApplication
{
    /// <summary>
    /// The clone comes back as a bare IntPtr with no managed ownership tracking.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRunningApplication_Clone")]
    internal static extern IntPtr Clone(IntPtr runningApplication);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRunningApplication_Free")]
    internal static extern void Free(IntPtr runningApplication);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzRunningApplication_FreeList")]
    internal static extern void FreeList(IntPtr list);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzRunningApplication_GetName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetName(IntPtr runningApplication);

    /// <summary>
    /// The icon is returned as a string through the same marshaller as the name, not as a byte
    /// buffer.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzRunningApplication_GetIcon", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetIcon(IntPtr runningApplication);

}
