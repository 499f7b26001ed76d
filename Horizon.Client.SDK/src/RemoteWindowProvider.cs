/*
 * Creates a native window provider for a remote context and raises RemoteWindowRequired. Each time
 * the native side sends HorizonEvent.Last, the provider wraps that event's pointer in a new
 * HorizonRemoteWindow.
 */
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public interface IHorizonRemoteWindowProvider : IHorizonObject
{
    event HorizonEventHandler<IHorizonRemoteWindow> RemoteWindowRequired;
}

public class HorizonRemoteWindowProvider
    : HorizonObject, IHorizonRemoteWindowProvider
{
    public event HorizonEventHandler<IHorizonRemoteWindow> RemoteWindowRequired;

    private readonly HorizonEventCallback eventCallback;

    public HorizonRemoteWindowProvider(IHorizonRemoteContext remoteContext)
        : base(HzExternalRemoteWindowProvider.Create(remoteContext.Handle), true)
    {
        eventCallback = new HorizonEventCallback(
            (hzEvent, args, _) =>
            {
                if (hzEvent == HorizonEvent.Last)
                {
                    // The args pointer becomes the new window's handle. That wrapper frees it when
                    // its own DisposeHandle runs.
                    var remoteWindow = new HorizonRemoteWindow(args);
                    RemoteWindowRequired?.Invoke(remoteWindow);
                }
            },
            callback => HzExternalRemoteWindowProvider.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    protected override void DisposeHandle()
    {
        eventCallback.Dispose();
        // Unlike HorizonRemoteWindow, the native free happens inside Dispatcher.Invoke, after the
        // callback is released.
        Dispatcher.Invoke(() => HzExternalRemoteWindowProvider.Free(Handle));
    }
}
