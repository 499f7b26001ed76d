/*
 * Prism event for a disconnected session, carrying the session and an error string.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionDisconnectedEvent : PubSubEvent<SessionDisconnectedEventArgs>;

public class SessionDisconnectedEventArgs
{
    public ISession Session { get; set; }
    public string Error { get; set; }
}
