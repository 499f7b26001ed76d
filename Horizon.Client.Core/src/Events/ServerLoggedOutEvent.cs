/*
 * Prism event whose payload is the server that has logged out.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerLoggedOutEvent : PubSubEvent<IServer>;
