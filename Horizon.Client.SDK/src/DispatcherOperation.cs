using System.Threading.Tasks;

namespace Horizon.Client.SDK;

/// <summary>
/// One piece of work queued on the loop thread; its task completes when the work has run.
/// </summary>
internal abstract class DispatcherOperation
{
    protected DispatcherOperation(IHorizonDispatcher horizonDispatcher, bool throwOnUiThread)
    {
        HorizonDispatcher = horizonDispatcher;
        ThrowOnUiThread = throwOnUiThread;
    }

    protected IHorizonDispatcher HorizonDispatcher { get; }

    protected bool ThrowOnUiThread { get; }

    protected Delegate? Callback { get; set; }

    public DispatcherOperationStatus Status { get; protected set; } = DispatcherOperationStatus.Pending;

    protected TaskCompletionSource<object?> TaskSource { get; } = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public Task Task => TaskSource.Task;

    internal void Invoke()
    {
        lock (HorizonDispatcher.InstanceLock)
        {
            if (Status != DispatcherOperationStatus.Pending)
            {
                return;
            }
            Status = DispatcherOperationStatus.Executing;
        }
        InvokeCore();
    }

    internal void Abort()
    {
        lock (HorizonDispatcher.InstanceLock)
        {
            Status = DispatcherOperationStatus.Aborted;
            TaskSource.TrySetCanceled();
        }
    }

    protected abstract void InvokeCore();
}
