/*
 * A callback turns the two native connection events into Connected and Disconnected. The getters
 * query the engine on each read, and Connect and Disconnect run synchronously through
 * Dispatcher.Invoke and return the engine's result.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Wraps its own clone of a native drive handle; connection changes are raised on the UI thread.
/// </summary>
public class HorizonStorageDrive : HorizonObject, IHorizonStorageDrive
{
    /// <summary>
    /// Held for the drive's life and disposed in DisposeManaged; DisposeHandle frees the cloned
    /// handle.
    /// </summary>
    private readonly HorizonEventCallback eventCallback;

    public HorizonStorageDrive(nint handle) : base(HzStorageDrive.Clone(handle), true)
    {
        eventCallback = new HorizonEventCallback(
            (hzEvent, args, userData) =>
            {
                switch (hzEvent)
                {
                    case HorizonEvent.StorageDriveConnected:
                        Dispatcher.UI.InvokeAsync(() => Connected?.Invoke());
                        break;
                    case HorizonEvent.StorageDriveDisconnected:
                        Dispatcher.UI.InvokeAsync(() => Disconnected?.Invoke());
                        break;
                }
            },
            callback => HzStorageDrive.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    public event HorizonEventHandler Disconnected;

    public event HorizonEventHandler Connected;

    public string Name => HzStorageDrive.GetName(Handle);

    public string Description => HzStorageDrive.GetDescription(Handle);

    /// <summary>
    /// Read from the engine each time, so it can already differ from the last event raised, which
    /// is posted asynchronously.
    /// </summary>
    public HorizonStorageDriveState State => HzStorageDrive.GetState(Handle);

    public bool Connect() => Dispatcher.Invoke(() => HzStorageDrive.Connect(Handle));

    public bool Disconnect() => Dispatcher.Invoke(() => HzStorageDrive.Disconnect(Handle));

    protected override void DisposeManaged() => eventCallback.Dispose();

    protected override void DisposeHandle() => HzStorageDrive.Free(Handle);
}
