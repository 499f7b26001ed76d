/*
 * Prism event for failed server authentication, carrying the server and an error string.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerAuthenticationFailedEvent : PubSubEvent<ServerAuthenticationFailedEventArgs> { }

public class ServerAuthenticationFailedEventArgs
{
    public IServer Server { get; set; }
    public string Error { get; set; }
}
