/*
 * Wraps a native remote-window handle in a managed object. Four native event codes are raised as
 * C# events, and view lookup, host-window assignment, resizing, closing and event forwarding are
 * passed to the native layer. The constructor registers one native callback for the object's
 * lifetime. Disposal releases that callback before freeing the handle. Resize and close run
 * through Dispatcher.Invoke, while the other calls go straight to the native library.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public interface IHorizonRemoteWindow : IHorizonObject
{
    event HorizonEventHandler<IHorizonRemoteWindow> MakeKeyAndOrderFront;

    event HorizonEventHandler<IHorizonRemoteWindow> OrderFront;

    event HorizonEventHandler<IHorizonRemoteWindow> OrderOut;

    event HorizonEventHandler<IHorizonRemoteWindow> ToggleFullScreen;

    IntPtr ViewHandle { get; }

    IntPtr WindowHandle { set; }

    // Returns true if the event was handled and false otherwise
    bool HandleEvent(IntPtr nsEvent);

    void ResizeView(double width, double height);

    void Close();
}

public class HorizonRemoteWindow : HorizonObject, IHorizonRemoteWindow
{
    public event HorizonEventHandler<IHorizonRemoteWindow>? MakeKeyAndOrderFront;

    public event HorizonEventHandler<IHorizonRemoteWindow>? OrderFront;

    public event HorizonEventHandler<IHorizonRemoteWindow>? OrderOut;

    public event HorizonEventHandler<IHorizonRemoteWindow>? ToggleFullScreen;

    private readonly HorizonEventCallback eventCallback;

    public HorizonRemoteWindow(IntPtr handle) : base(handle, true)
    {
        // The first lambda handles incoming events. The second registers the callback with this
        // window's native handle and no user data.
        eventCallback = new HorizonEventCallback(
            (hzEvent, args, _) =>
            {
                // The raw event code is cast to HorizonRemoteWindowEvent. Codes that match no case
                // are ignored, and no event is raised for them.
                switch ((HorizonRemoteWindowEvent)hzEvent)
                {
                    case HorizonRemoteWindowEvent.MakeKeyAndOrderFront:
                        MakeKeyAndOrderFront?.Invoke(this);
                        break;
                    case HorizonRemoteWindowEvent.OrderFront:
                        OrderFront?.Invoke(this);
                        break;
                    case HorizonRemoteWindowEvent.OrderOut:
                        OrderOut?.Invoke(this);
                        break;
                    case HorizonRemoteWindowEvent.ToggleFullScreen:
                        ToggleFullScreen?.Invoke(this);
                        break;
                }
            },
            callback => HzExternalRemoteWindow.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    public IntPtr ViewHandle => HzExternalRemoteWindow.GetView(Handle);

    public IntPtr WindowHandle
    {
        set => HzExternalRemoteWindow.SetWindow(Handle, value);
    }

    // Returns true if the event was handled and false otherwise
    public bool HandleEvent(IntPtr nsEvent)
    {
        // The native event pointer is passed through unchanged, and the native result comes back
        // as a one-byte bool.
        return HzExternalRemoteWindow.HandleEvent(Handle, nsEvent);
    }

    public void ResizeView(double width, double height)
    {
        // The native resize runs inside Dispatcher.Invoke, unlike ViewHandle, WindowHandle and
        // HandleEvent.
        Dispatcher.Invoke(() =>
        {
            HzExternalRemoteWindow.ResizeView(Handle, width, height);
        });
    }

    public void Close()
    {
        Dispatcher.Invoke(() =>
        {
            HzExternalRemoteWindow.Close(Handle);
        });
    }

    protected override void DisposeHandle()
    {
        // The callback is released first, while Handle is still valid, and the native object is
        // freed after.
        eventCallback.Dispose();
        HzExternalRemoteWindow.Free(Handle);
    }
}
