/*
 * Runs a SendOrPostCallback with its stored argument as a dispatcher operation and reports the
 * outcome through the operation's status and task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Horizon.Client.SDK;

internal class SendOrPostCallbackDispatcherOperation : DispatcherOperation
{
    private readonly object? _arg;

    internal SendOrPostCallbackDispatcherOperation(
        IHorizonDispatcher horizonDispatcher,
        SendOrPostCallback callback,
        object? arg,
        bool throwOnUiThread)
        : base(horizonDispatcher, throwOnUiThread)
    {
        Callback = callback;
        _arg = arg;
    }

    protected override void InvokeCore()
    {
        try
        {
            ((SendOrPostCallback)Callback).Invoke(_arg);

            // Status and task completion change together under the dispatcher's shared lock; the
            // task is completed only when TaskSource is a TaskCompletionSource<object?>.
            lock (HorizonDispatcher.InstanceLock)
            {
                Status = DispatcherOperationStatus.Completed;

                if (TaskSource is TaskCompletionSource<object?> taskSource)
                {
                    taskSource.SetResult(null!);
                }
            }
        }
        catch (Exception ex)
        {
            lock (HorizonDispatcher.InstanceLock)
            {
                Status = DispatcherOperationStatus.Completed;

                if (TaskSource is TaskCompletionSource<object?> taskSource)
                {
                    taskSource.SetException(ex);
                }
            }

            // A failure always marks the operation completed and faults the task; it is rethrown
            // only when ThrowOnUiThread is set.
            if (ThrowOnUiThread)
            {
                throw;
            }
        }
    }
}
