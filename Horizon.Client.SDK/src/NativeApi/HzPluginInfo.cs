/*
 * Binds the native plugin-info functions, each of which takes an opaque pointer to a native plugin
 * record. The status checks, Clone, Free and FreeList use runtime DllImport marshalling. The
 * string getters use source-generated LibraryImport with ReturnConstStringMarshaller.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Marshalling;

internal static partial class HzPluginInfo
{
    /// <summary>
    /// I1 reads the native result as one byte, and any nonzero byte becomes true.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_IsUpToDate")]
    [return: MarshalAs(UnmanagedType.I1)]
    internal static extern bool IsUpToDate(IntPtr pluginInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_IsInstallWithoutClient")]
    internal static extern bool IsInstallWithoutClient(IntPtr pluginInfo);

    /// <summary>
    /// The result comes back only as an IntPtr, so the managed side keeps no lifetime tracking for
    /// any pointer passed or returned here.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_Free")]
    internal static extern IntPtr Free(IntPtr pluginInfo);

    /// <summary>
    /// The cloned record arrives as a bare IntPtr, so a caller must keep track of it separately
    /// from the input pointer.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_Clone")]
    internal static extern IntPtr Clone(IntPtr pluginInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_FreeList")]
    internal static extern void FreeList(IntPtr pluginsInfo);

    /// <summary>
    /// Every getter takes the same opaque pointer the status calls use and returns its text through
    /// the shared marshaller.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_GetName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetName(IntPtr pluginInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_GetId", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetId(IntPtr pluginInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_GetVersion", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetVersion(IntPtr pluginInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzPluginInfo_GetInstalledVersion", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetInstalledVersion(IntPtr pluginInfo);
}
