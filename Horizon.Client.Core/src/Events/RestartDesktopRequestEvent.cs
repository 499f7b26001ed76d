/*
 * Prism event requesting a desktop restart. Its payload names the entitlement by id, along with
 * the server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class RestartDesktopRequestEvent : PubSubEvent<RestartDesktopRequestEventArgs>;

public class RestartDesktopRequestEventArgs
{
    public string EntitlementId;
    public IServer Server;
}
