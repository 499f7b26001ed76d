/*
 * Internal contract for a dispatcher that exposes a lock object and a thread-access check.
 */
namespace Horizon.Client.SDK
{
    interface IHorizonDispatcher
    {
        object InstanceLock { get; }
        bool CheckAccess();
    }
}
