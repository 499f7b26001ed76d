namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Forwards view changes of the main window to the native session engine.
/// </summary>
public static class HzMainWindowViewObserver
{
    /// <summary>
    /// Both arguments are raw byte pointers, so the caller must keep each buffer pinned or
    /// unmanaged for the length of the call.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzMainWindowViewObserver_OnViewChanged", ExactSpelling = true)]
    internal unsafe static extern void OnViewChangedNative(byte* regionName, byte* targetViewName);
}
