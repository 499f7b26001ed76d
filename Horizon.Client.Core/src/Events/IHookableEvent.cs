using System;
namespace Horizon.Client.Events
{
    /// <summary>
    /// Marker interface for an events hookable event.
    /// </summary>
    /// <typeparam name="T">The type of event that the 
    /// event hook will dispatch.</typeparam>
    public interface IHookableEvent<T>
    {
        /// <summary>
        /// Registers a hook with the event.
        /// </summary>
        /// <param name="hook">A delegate with the hook callback.</param>
        IEventHookToken RegisterHook(Func<T, bool> hook);

        /// <summary>
        /// Unregisters a hook with the event.
        /// </summary>
        /// <param name="hook">A delegate with the hook to unregister.</param>
        void UnregisterHook(Func<T, bool> hook);
    }
}
