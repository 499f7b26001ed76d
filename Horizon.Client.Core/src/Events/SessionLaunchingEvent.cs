/*
 * Prism event raised when a session is launching, carrying the server and the entitlement being
 * launched.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionLaunchingEvent : PubSubEvent<SessionLaunchingEventArgs>;

public class SessionLaunchingEventArgs
{
    public IServer Server { get; set; }
    public IHorizonEntitlement Entitlement { get; set; }
}
