/*
 * Prism event whose arguments are public fields: an optional entitlement id, an optional server
 * and a desktop action type value.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class DesktopActionNotAllowedEvent : PubSubEvent<DesktopActionNotAllowedEventArgs>
    {
    }

    public class DesktopActionNotAllowedEventArgs
    {
        public string? EntitlementId;
        public IServer? Server;
        public DesktopActionType Action;
    }
}
