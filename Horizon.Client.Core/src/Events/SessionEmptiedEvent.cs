/*
 * Prism event whose payload is the session that has been emptied.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class SessionEmptiedEvent : PubSubEvent<ISession>;
