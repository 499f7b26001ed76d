/*
 * The event callback maps five native session events to .NET events, copying any payload before
 * posting. The read-only properties call the native getter on every access, on the calling thread,
 * so two reads can differ. Commands instead run synchronously through Dispatcher.Invoke. Connect
 * depends on the remote context, which RemoteContext creates once and keeps. Disposal releases the
 * callback and that context in DisposeManaged and frees the cloned handle in DisposeHandle.
 */
using System.Runtime.InteropServices;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Wraps its own clone of a native session handle; session events are raised on the UI thread.
/// </summary>
public class HorizonSession : HorizonObject, IHorizonSession
{
    /// <summary>
    /// Kept in a field so the delegate handed to native code lives as long as this session.
    /// </summary>
    private readonly HorizonEventCallback eventCallback;
    /// <summary>
    /// Null until RemoteContext is first read; after that it is only disposed, never replaced.
    /// </summary>
    private IHorizonRemoteContext? remoteContext;

    public HorizonSession(nint handle) : base(HzSession.Clone(handle), true)
    {
        eventCallback = new HorizonEventCallback(
            (hzEvent, args, userData) =>
            {
                // Events not listed here are ignored by this callback.
                switch (hzEvent)
                {
                    case HorizonEvent.SessionConnecting:
                        Dispatcher.UI.InvokeAsync(() => Connecting?.Invoke());
                        break;
                    case HorizonEvent.SessionLoading:
                        Dispatcher.UI.InvokeAsync(() => Loading?.Invoke());
                        break;
                    case HorizonEvent.SessionConnected:
                        Dispatcher.UI.InvokeAsync(() => Connected?.Invoke());
                        break;
                    case HorizonEvent.SessionDisconnected:
                        // The message (UTF-8, may be null) is copied before the callback returns.
                        var reason = new HorizonSessionDisconnectReason { Error = Marshal.PtrToStringUTF8(args) };
                        Dispatcher.UI.InvokeAsync(() => Disconnected?.Invoke(reason));
                        break;
                    case HorizonEvent.SessionEmptied:
                        Dispatcher.UI.InvokeAsync(() => Emptied?.Invoke());
                        break;
                }
            },
            callback => HzSession.AddEventHandler(Handle, callback, IntPtr.Zero));
    }

    public event HorizonEventHandler Connecting;

    public event HorizonEventHandler Loading;

    public event HorizonEventHandler Connected;

    public event HorizonEventHandler<HorizonSessionDisconnectReason> Disconnected;

    public event HorizonEventHandler Emptied;

    public HorizonProtocol Protocol => HzSession.GetProtocol(Handle);

    public bool CanRestart => HzSession.CanRestart(Handle);

    public bool CanReset => HzSession.CanReset(Handle);

    public bool IsActivated => HzSession.IsActivated(Handle);

    public bool IsApplication => HzSession.IsApplication(Handle);

    public bool IsDesktop => HzSession.IsDesktop(Handle);

    public bool IsCollaboration => HzSession.IsCollaboration(Handle);

    public string OriginId => HzSession.GetOriginId(Handle);

    public string Id => HzSession.GetId(Handle);

    public string Name => HzSession.GetName(Handle);

    public int LogoffAfterDisconnectMins => HzSession.GetLogoffAfterDisconnectMins(Handle);

    public bool IsForeverSession => HzSession.IsForeverSession(Handle);

    public bool IsMultiLaunchMode => HzSession.IsMultiLaunchMode(Handle);

    public bool InPrelaunchMode => HzSession.InPrelaunchMode(Handle);

    /// <summary>
    /// Created from the session on first use and kept for the session's life.
    /// </summary>
    public IHorizonRemoteContext RemoteContext
    {
        get
        {
            // Taking teardownLock makes the null check and the creation one step, so concurrent
            // first reads get the same context rather than two.
            lock (teardownLock)
            {
                // The native call makes a context handle from this session, and HorizonFactory
                // wraps it together with this session object.
                return remoteContext ??= HorizonFactory.CreateRemoteContext(HzSession.CreateRemoteContext(Handle), this);
            }
        }
    }

    public HorizonSessionDisconnectReason.Code DisconnectedReason => HzSession.GetDisconnectedReason(Handle);

    public bool Connect(int width, int height)
    {
        // Read before dispatching, so the context is created on the calling thread if needed. Only
        // its handle goes into the native call, together with the width and height.
        var context = RemoteContext.Handle;
        return Dispatcher.Invoke(() => HzSession.Connect(Handle, context, width, height));
    }

    public void Disconnect() => Dispatcher.Invoke(() => HzSession.Disconnect(Handle));

    public void Logoff() => Dispatcher.Invoke(() => HzSession.Logoff(Handle));

    public void Reset() => Dispatcher.Invoke(() => HzSession.Reset(Handle));

    public void Restart() => Dispatcher.Invoke(() => HzSession.Restart(Handle));

    public void SetActivated(bool activated) => Dispatcher.Invoke(() => HzSession.SetActivated(Handle, activated));

    protected override void DisposeManaged()
    {
        eventCallback.Dispose();
        // Null-conditional because a session whose RemoteContext was never read has no context to
        // release.
        remoteContext?.Dispose();
    }

    protected override void DisposeHandle() => HzSession.Free(Handle);
}
