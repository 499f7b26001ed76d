/*
 * Prism event whose arguments are public fields holding an optional entitlement id and an optional
 * server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class LogoffDesktopRequestEvent : PubSubEvent<LogoffDesktopRequestEventArgs>
    {
    }

    public class LogoffDesktopRequestEventArgs
    {
        public string? EntitlementId;
        public IServer? Server;
    }
}
