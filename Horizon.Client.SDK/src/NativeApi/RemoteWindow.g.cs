using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static partial class HzExternalRemoteWindow
{
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_Free")]
    internal static partial void Free(nint handle);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_GetView")]
    internal static partial nint GetView(nint handle);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_SetWindow")]
    internal static partial nint SetWindow(nint handle, nint window);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_ResizeView")]
    internal static partial void ResizeView(nint handle, double width, double height);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_Close")]
    internal static partial void Close(nint handle);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_AddEventHandler")]
    internal static partial nint AddEventHandler(nint handle, HorizonEventDelegate eventCallbackFunc, nint userData);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindow_HandleEvent")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static partial bool HandleEvent(nint handle, nint nsEvent);
}
