/*
 * Public bindings that tell the native library a main-window dialog has opened or closed; neither
 * takes arguments or returns a value.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

public static class HzMainWindowDialogObserver
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzMainWindowDialogObserver_OnDialogOpened")]
    public static extern void OnMainWindowDialogOpened();

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzMainWindowDialogObserver_OnDialogClosed")]
    public static extern void OnMainWindowDialogClosed();
}
