/*
 * Prism event with no payload, published when the set of servers changes.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServersChangedEvent : PubSubEvent;
