/*
 * Prism event for switching protocol, carrying the entitlement id, the server and the current
 * protocol. The protocol is nullable and stays null when none is given.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events;

public class SwitchProtocolEvent : PubSubEvent<SwitchProtocolEventArgs>;

public class SwitchProtocolEventArgs
{
    public string EntitlementId { get; set; }
    public HorizonProtocol? ExistingProtocol { get; set; }
    public IServer Server { get; set; }
}
