/*
 * Prism event whose payload is the server that is connecting.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerConnectingEvent : PubSubEvent<IServer>;
