/*
 * Prism event on session creation whose payload is the server, not the session.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionCreatedEvent : PubSubEvent<IServer>;
