/*
 * Prism event whose payload is the server that has logged in.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerLoggedInEvent : PubSubEvent<IServer>;
