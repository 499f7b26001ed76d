/*
 * Prism event whose payload is the server whose entitlements should be shown.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ShowEntitlementsEvent: PubSubEvent<IServer>;
