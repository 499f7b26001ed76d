/*
 * Identity getters (Id, Pid, Vid, Name) and State call the engine on each read. Connect, ConnectTo
 * and Disconnect run synchronously through Dispatcher.Invoke and return the engine's result, while
 * the callback posts Connected and Disconnected without waiting.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Wraps its own clone of a native USB device handle; connection changes are raised on the UI thread.
/// </summary>
public class HorizonUsbDevice : HorizonObject, IHorizonUsbDevice
{
    /// <summary>
    /// Held for the device's life and disposed in DisposeManaged.
    /// </summary>
    private readonly HorizonEventCallback eventCallback;

    public HorizonUsbDevice(nint handle) : base(HzUsbDevice.Clone(handle), true)
    {
        eventCallback = new HorizonEventCallback(
            (hzEvent, args, userData) =>
            {
                switch (hzEvent)
                {
                    case HorizonEvent.UsbConnected:
                        Dispatcher.UI.InvokeAsync(() => Connected?.Invoke());
                        break;
                    case HorizonEvent.UsbDisconnected:
                        Dispatcher.UI.InvokeAsync(() => Disconnected?.Invoke());
                        break;
                }
            },
            callback => HzUsbDevice.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    public event HorizonEventHandler Disconnected;

    public event HorizonEventHandler Connected;

    /// <summary>
    /// Queried each time, so it may already reflect a change whose event has not been raised yet.
    /// </summary>
    public HorizonUsbDeviceState State => HzUsbDevice.GetState(Handle);

    public ulong Id => HzUsbDevice.GetId(Handle);

    public int Pid => HzUsbDevice.GetPid(Handle);

    public int Vid => HzUsbDevice.GetVid(Handle);

    public string Name => HzUsbDevice.GetName(Handle);

    public bool Connect() => Dispatcher.Invoke(() => HzUsbDevice.Connect(Handle));

    /// <summary>
    /// Passes the session's native handle, so the session must still be alive when this runs on the
    /// dispatcher. Plain Connect names no session.
    /// </summary>
    public bool ConnectTo(IHorizonSession session) => Dispatcher.Invoke(() => HzUsbDevice.ConnectTo(Handle, session.Handle));

    public bool Disconnect() => Dispatcher.Invoke(() => HzUsbDevice.Disconnect(Handle));

    protected override void DisposeManaged() => eventCallback.Dispose();

    protected override void DisposeHandle() => HzUsbDevice.Free(Handle);
}
