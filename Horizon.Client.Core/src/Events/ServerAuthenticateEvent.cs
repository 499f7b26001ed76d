/*
 * Prism event pairing a server with an authentication object. The args take both in the
 * constructor and expose them read-only, so neither can be replaced after the args are built.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerAuthenticateEvent : PubSubEvent<ServerAuthenticateEventArgs>;

public class ServerAuthenticateEventArgs
{
    public ServerAuthenticateEventArgs(IServer server, IHorizonAuthentication authentication)
    {
        Server = server;
        Authentication = authentication;
    }

    public IServer Server { get; }
    public IHorizonAuthentication Authentication { get; }
}
