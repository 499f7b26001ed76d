/*
 * Prism event whose payload is the session that is connecting.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionConnectingEvent : PubSubEvent<ISession>;
