/*
 * Prism event requesting a desktop reset. Its payload names the entitlement by id, along with the
 * server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ResetDesktopRequestEvent : PubSubEvent<ResetDesktopRequestEventArgs>;

public class ResetDesktopRequestEventArgs
{
    public string EntitlementId;
    public IServer Server;
}
