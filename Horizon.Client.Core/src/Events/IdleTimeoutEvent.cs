/*
 * Prism event whose payload is the server instance itself, passed unwrapped.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class IdleTimeoutEvent : PubSubEvent<IServer> { }
