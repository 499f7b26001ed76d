/*
 * Uses LibraryImport, which requires the class and method to be partial, to read the native last
 * event code as a uint.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

internal static partial class HzDebug
{
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzDebug_GetLastEvent")]
    internal static partial uint GetLastEvent();
}
