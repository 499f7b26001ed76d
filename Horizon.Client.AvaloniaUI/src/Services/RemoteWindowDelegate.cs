/*
 * Connects an Avalonia RemoteWindow to the SDK's native remote window. The constructor gives the
 * SDK the native handle, routes native key events through HandleEvent, and passes host size
 * changes to the SDK in device pixels. It also maps the SDK's show, hide, activate and fullscreen
 * requests onto the Avalonia window. All of these hooks are local functions that capture the
 * constructor's handle. When the window closes, they are removed and the SDK window is disposed.
 * Ctrl+Cmd+F is handled by this class before the SDK sees it, as long as the app's fullscreen
 * shortcut is enabled.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Platforms.Macos.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels.Remote;
using Horizon.Client.Views.Remote;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

namespace Horizon.Client.Services;

internal class RemoteWindowDelegate
{
    public RemoteWindowDelegate(
        RemoteWindow remoteWindow,
        IHorizonRemoteWindow horizonRemoteWindow,
        IKeyMappingService keyMappingService,
        ILogger logger)
    {
        this.RemoteWindow = remoteWindow;
        this.HorizonRemoteWindow = horizonRemoteWindow;
        this.keyMappingService = keyMappingService;
        this.logger = logger;

        // If the window has no platform handle yet, IntPtr.Zero is passed both to the SDK and to
        // the event hook.
        var handle = remoteWindow.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero;
        this.HorizonRemoteWindow.WindowHandle = handle;

        // Native events for this handle go to HandleEvent first, which decides whether the SDK
        // sees them.
        CustomSendEvent.AddCustomSendEvent(
            handle,
            this.HandleEvent);

        void OnSizeChanged(object? _, SizeChangedEventArgs e)
        {
            // Convert the size from device-independent pixels to device pixels,
            // which are expected by the SDK's ResizeView method
            var scaling = TopLevel.GetTopLevel(remoteWindow)?.RenderScaling ?? 1.0;
            
            logger.For()
                .Info(
                    "REMOTEWINDOW: SDK resizing view. HashCode=0x{HashCode:X} NewSize={NewSize} Scaling={Scaling} {Geometry}",
                    RemoteWindow.GetHashCode(),
                    e.NewSize,
                    scaling,
                    DescribeGeometry());
            
            // The size is multiplied by the render scaling. For example, an 800x600 host at
            // scaling 2.0 becomes 1600x1200. When no TopLevel is found, the scaling falls back to
            // 1.0.
            this.HorizonRemoteWindow.ResizeView(
                (e.NewSize.Width * scaling).ToInt32(), 
                (e.NewSize.Height * scaling).ToInt32());
        }

        ((Control)RemoteWindow.RemoteControlHost).SizeChanged += OnSizeChanged;

        // SDK window management handlers
        void OnMakeKeyAndOrderFront(IHorizonRemoteWindow _)
        {
            logger.For()
                .Info(
                    "REMOTEWINDOW: SDK activating window (MakeKeyAndOrderFront). HashCode=0x{HashCode:X} {Geometry}",
                    RemoteWindow.GetHashCode(),
                    DescribeGeometry());

            // ShowActivated is set before IsVisible so that showing the window also activates it.
            // OrderFront does the opposite and shows the window without activating it.
            RemoteWindow.ShowActivated = true;
            RemoteWindow.IsVisible = true;
            RemoteWindow.Activate();
        }

        void OnOrderFront(IHorizonRemoteWindow _)
        {
            logger.For()
                .Info(
                    "REMOTEWINDOW: SDK showing window (OrderFront). HashCode=0x{HashCode:X} {Geometry}",
                    RemoteWindow.GetHashCode(),
                    DescribeGeometry());

            RemoteWindow.ShowActivated = false;
            RemoteWindow.IsVisible = true;
        }

        void OnOrderOut(IHorizonRemoteWindow _)
        {
            logger.For()
                .Info(
                    "REMOTEWINDOW: SDK hiding window (OrderOut). HashCode=0x{HashCode:X} {Geometry}",
                    RemoteWindow.GetHashCode(),
                    DescribeGeometry());

            RemoteWindow.IsVisible = false;
        }

        void OnToggleFullScreen(IHorizonRemoteWindow _)
        {
            logger.For()
                .Info(
                    "REMOTEWINDOW: SDK requested ToggleFullScreen. HashCode=0x{HashCode:X} IsFullscreen={IsFullscreen} {Geometry}",
                    RemoteWindow.GetHashCode(),
                    RemoteWindow.IsFullscreen,
                    DescribeGeometry());
            
            // The change is posted to the UI thread and only ever enters fullscreen; a toggle
            // request while already fullscreen does nothing.
            Dispatcher.UIThread.Post(() =>
            {
                if (!RemoteWindow.IsFullscreen)
                {
                    RemoteWindow.IsFullscreen = true;
                }
            });
        }

        this.HorizonRemoteWindow.MakeKeyAndOrderFront += OnMakeKeyAndOrderFront;
        this.HorizonRemoteWindow.OrderFront += OnOrderFront;
        this.HorizonRemoteWindow.OrderOut += OnOrderOut;
        this.HorizonRemoteWindow.ToggleFullScreen += OnToggleFullScreen;

        void OnClosed(object? sender, EventArgs args)
        {
            // Every handler added in the constructor is removed here, and the SDK window is
            // disposed, so nothing still refers to the closed window.
            RemoteWindow.Closed -= OnClosed;
            ((Control)RemoteWindow.RemoteControlHost).SizeChanged -= OnSizeChanged;
            this.HorizonRemoteWindow.MakeKeyAndOrderFront -= OnMakeKeyAndOrderFront;
            this.HorizonRemoteWindow.OrderFront -= OnOrderFront;
            this.HorizonRemoteWindow.OrderOut -= OnOrderOut;
            this.HorizonRemoteWindow.ToggleFullScreen -= OnToggleFullScreen;
            CustomSendEvent.RemoveCustomSendEvent(handle);
            this.HorizonRemoteWindow.Dispose();
        }

        RemoteWindow.Closed += OnClosed;

        return;
    }

    bool HandleEvent(IntPtr nsEvent)
    {
        // The shortcut check runs before the SDK sees the event. Returning true consumes the
        // event; otherwise the SDK's own result is returned.
        if (IsFullscreenToggleShortcut(nsEvent) && IsFullscreenToggleAppShortcutEnabled())
        {
            // The remote session strips modifiers on keyUp for Ctrl combos, so its own fullscreen shortcut
            // would double-toggle the window back. Toggle here and swallow the event instead.
            logger.For()
                .Info(
                    "REMOTEWINDOW: Ctrl+Cmd+F pressed, toggling fullscreen. HashCode=0x{HashCode:X}",
                    RemoteWindow.GetHashCode());

            // If the DataContext is not a RemoteWindowViewModel, the event is still consumed but
            // nothing toggles.
            if (RemoteWindow.DataContext is RemoteWindowViewModel viewModel)
            {
                viewModel.FullscreenCommand.Execute(null);
            }

            return true;
        }

        return HorizonRemoteWindow.HandleEvent(nsEvent);
    }

    bool IsFullscreenToggleAppShortcutEnabled()
    {
        // Only swallow Ctrl+Cmd+F when the user currently has the fullscreen-toggle app
        // shortcut enabled, so it can be disabled/rebound/handed back to the guest when wanted.
        var mapping = keyMappingService.Application?
            .FirstOrDefault(m => m.GuestMappingInfo?.ApplicationCommandId == "onSwitchScreenMode:");

        // If there is no mapping with that command id, or the Application list is null, the
        // shortcut counts as enabled.
        return mapping == null || mapping.Enabled;
    }

    static bool IsFullscreenToggleShortcut(IntPtr nsEvent)
    {
        // A null or non-KeyDown event returns false. Only key-down events are checked because
        // key-up events do not carry the Ctrl flag.
        var nsEventObj = ObjCRuntime.Runtime.GetNSObject<AppKit.NSEvent>(nsEvent);

        // key up event does not keep the modifier flags for Ctrl, they are set to \"device independent event flags\"
        if (nsEventObj?.Type != AppKit.NSEventType.KeyDown)
        {
            return false;
        }

        const AppKit.NSEventModifierMask control = AppKit.NSEventModifierMask.ControlKeyMask
            | AppKit.NSEventModifierMask.CommandKeyMask;

        // Both Control and Command must be held. Other modifiers, such as Shift, are allowed as
        // well, which is why "F" is also accepted.
        if ((nsEventObj.ModifierFlags & control) != control)
        {
            return false;
        }

        var chars = nsEventObj.CharactersIgnoringModifiers;

        return chars == "f" || chars == "F";
    }

    string DescribeGeometry()
    {
        var monitor = RemoteWindow.Monitor;
        // The monitor is reported as unknown when the window is not on a known screen.
        var monitorGeometry = monitor == null ? "Monitor=unknown" : $"MonitorIndex={monitor.Index} MonitorBounds={monitor.Bounds}";

        return $"Position={RemoteWindow.Position} WindowBounds={RemoteWindow.Bounds} {monitorGeometry}";
    }

    public void Close()
    {
        // The handle is read again here, not taken from the value captured in the constructor.
        // Close also asks the SDK window to close, while the Closed handler disposes it.
        CustomSendEvent.RemoveCustomSendEvent(RemoteWindow.TryGetPlatformHandle()?.Handle ?? IntPtr.Zero);

        HorizonRemoteWindow.Close();
    }

    public RemoteWindow RemoteWindow { get; }

    public IHorizonRemoteWindow HorizonRemoteWindow { get; }

    /// <summary>
    /// Both fields are set once in the constructor and used by the event handling methods.
    /// </summary>
    readonly ILogger logger;
    readonly IKeyMappingService keyMappingService;
}
