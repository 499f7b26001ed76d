using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

public delegate void FirstWindowHandler(nint handle);

internal static partial class HzExternalRemoteWindowProvider
{
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindowProvider_Create")]
    internal static partial nint Create(nint context);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindowProvider_Free")]
    internal static partial void Free(nint handle);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzExternalRemoteWindowProvider_AddEventHandler")]
    internal static partial nint AddEventHandler(nint handle, HorizonEventDelegate eventCallbackFunc, nint userData);
}
