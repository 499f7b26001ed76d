/*
 * Prism event whose payload is the server that has connected.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerConnectedEvent : PubSubEvent<IServer>;
