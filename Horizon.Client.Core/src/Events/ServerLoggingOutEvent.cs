/*
 * Prism event whose payload is the server that is logging out.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerLoggingOutEvent : PubSubEvent<IServer>;
