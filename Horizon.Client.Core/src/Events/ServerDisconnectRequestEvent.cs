/*
 * Prism event requesting that a server disconnect, with a SignOut flag carried alongside the
 * server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerDisconnectRequestEvent : PubSubEvent<ServerDisconnectRequestEventArgs>;

public class ServerDisconnectRequestEventArgs
{
    public IServer Server { get; set; }
    public bool SignOut { get; set; }
}
