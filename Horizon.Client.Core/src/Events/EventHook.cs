namespace Horizon.Client.Events
{
    /// <summary>
    /// A hook mechanism for events. Mainly intended for the platform library to hook and block
    /// or add special actions for system operations. Use it sparingly. A hooked event is handled
    /// only when its handler return true.
    /// </summary>
    /// <remarks>
    /// The reason of using eventhook is that if there are more than one subscriber of a Prism event,
    /// there is no way for the first receiver to take over a publisher and block rest subscribers of the
    /// same event. This is different from `RoutedEvent` for UI.
    /// <para/>
    /// An alternate way of hook mechanism of Prism event is to use `GetEvent(), subscribe it, add event
    /// instance first`. It requires the eventhook to be added when registering to IEventAggregator.
    /// Once the subscription is failed, the rest handlers won't be added. Or `Execute()` method of the
    /// first hooked handler looks up the delegate and remove the rest new handlers in the event instance.
    /// </remarks>
    internal class EventHook<T>
    {
        /// <summary>
        /// This is created on the first registration, so an unused hook allocates nothing.
        /// </summary>
        private LinkedList<Func<T, bool>>? hooks;

        /// <summary>
        /// Every hook runs even after one returns true; the result is true if any of them did.
        /// </summary>
        public bool Hook(T args)
        {
            var hooked = false;
            // With no registrations nothing is handled and the result is false.
            if (hooks == null) return hooked;

            // This is not thread-safe; registering or removing during iteration throws.
            foreach (var hook in hooks)
            {
                if (hook(args)) hooked = true;
            }
            return hooked;
        }

        /// <summary>
        /// Returns null for a delegate already registered; otherwise the returned token removes it
        /// when disposed.
        /// </summary>
        public IEventHookToken? Register(Func<T, bool> hook)
        {
            hooks ??= new LinkedList<Func<T, bool>>();
            // Delegate equality compares target and method, so the same handler cannot be
            // registered twice.
            if (!hooks.Contains(hook))
            {
                hooks.AddLast(hook);
                return new EventHookToken(() => hooks.Remove(hook));
            }

            return null;
        }

        /// <summary>
        /// Removing a delegate that was never registered does nothing.
        /// </summary>
        public void Unregister(Func<T, bool> hook)
        {
            if (hooks != null && hooks.Contains(hook))
            {
                hooks.Remove(hook);
            }
        }
    }

    /// <summary>
    /// Disposing runs the removal once, and repeated Dispose calls do nothing.
    /// </summary>
    internal class EventHookToken(Action? unregisteration) : IEventHookToken
    {
        private Action? unregisteration = unregisteration;

        public void Dispose()
        {
            unregisteration?.Invoke();
            unregisteration = null;
        }
    }
}
