/*
 * Prism event whose payload is the session that has connected.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionConnectedEvent : PubSubEvent<ISession>;
