/*
 * Prism event whose payload is the server that is being unlocked.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerUnlockingEvent : PubSubEvent<IServer>;
