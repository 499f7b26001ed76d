using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// Runs the engine loop on its own thread and marshals calls onto it; UI is the app's thread.
/// </summary>
public class HorizonDispatcher : IHorizonDispatcher
{
    /// <summary>
    /// One delegate for every post, kept in a static field so native code never calls a collected one.
    /// </summary>
    private static readonly HorizonInvokable invokable = RunPosted;

    private readonly Thread loopThread;

    public static HorizonDispatcher Current { get; private set; }

    public IHorizonUIThread UI { get; }

    public object InstanceLock { get; } = new object();

    private HorizonDispatcher(IHorizonUIThread uiThread)
    {
        UI = uiThread;
        loopThread = new Thread(HzClient.RunLoop) { IsBackground = true, Name = "HorizonLoop" };
    }

    internal static HorizonDispatcher Start(IHorizonUIThread uiThread)
    {
        var dispatcher = new HorizonDispatcher(uiThread);
        Current = dispatcher;
        dispatcher.loopThread.Start();
        return dispatcher;
    }

    internal void Stop()
    {
        HzClient.StopLoop();
        loopThread.Join();
    }

    public bool CheckAccess() => Thread.CurrentThread == loopThread;

    public void Invoke(Action callback)
    {
        if (CheckAccess())
        {
            callback();
            return;
        }
        InvokeAsync(callback).GetAwaiter().GetResult();
    }

    public T Invoke<T>(Func<T> callback)
    {
        T result = default!;
        Invoke(() => { result = callback(); });
        return result;
    }

    public Task InvokeAsync(Action callback)
    {
        var operation = new SendOrPostCallbackDispatcherOperation(this, _ => callback(), null, false);
        var handle = GCHandle.Alloc(operation);
        if (!HzClient.InvokeAsync(invokable, GCHandle.ToIntPtr(handle)))
        {
            // The loop did not take the work (not running), so it will never run.
            handle.Free();
            operation.Abort();
        }
        return operation.Task;
    }

    private static void RunPosted(IntPtr userData)
    {
        var handle = GCHandle.FromIntPtr(userData);
        var operation = (DispatcherOperation)handle.Target!;
        handle.Free();
        operation.Invoke();
    }
}
