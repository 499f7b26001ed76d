/*
 * Prism event carrying a server together with the authentication endpoint being used.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerAuthenticatingEvent : PubSubEvent<ServerAuthenticatingEventArgs>;

public class ServerAuthenticatingEventArgs
{
    public IServer Server { get; set; }

    public IAuthenticationEndpoint AuthenticationEndpoint { get; set; }
}
