/*
 * Reports a main-window view change to the native library, handing it the region name and target
 * view name as pinned, NUL-terminated UTF-8 buffers.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public static class HzMainWindowViewObserver
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzMainWindowViewObserver_OnViewChanged", ExactSpelling = true)]
    internal unsafe static extern void OnViewChangedNative(byte* regionName, byte* targetViewName);

    /// <summary>
    /// Passes both names as NUL-terminated UTF-8, pinned for the call.
    /// </summary>
    public static unsafe void OnMainWindowViewChanged(string regionName, string targetViewName)
    {
        // The appended NUL keeps each array non-empty, so fixed never yields a null pointer; a
        // null name encodes as the single byte 0.
        fixed (byte* region = System.Text.Encoding.UTF8.GetBytes(regionName + '\0'))
        fixed (byte* target = System.Text.Encoding.UTF8.GetBytes(targetViewName + '\0'))
        {
            OnViewChangedNative(region, target);
        }
    }
}
