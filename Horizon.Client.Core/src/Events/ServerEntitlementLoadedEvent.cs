/*
 * Prism event whose payload is the server whose entitlements have loaded.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerEntitlementLoadedEvent : PubSubEvent<IServer>;
