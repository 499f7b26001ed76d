/*
 * Prism event carrying an OAuth callback for a server: the code, the domain, the redirect URI and
 * an integer version.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerOAuthCallbackEvent : PubSubEvent<ServerOAuthCallbackEventArgs>;

public class ServerOAuthCallbackEventArgs
{
    public IServer Server { get; set; }
    public string Code { get; set; }
    public string Domain { get; set; }
    public string RedirectUri { get; set; }
    public int Version { get; set; }
}
