/*
 * Prism event for a failed server connection. Its args carry the server and an error string.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerConnetionFailedEvent : PubSubEvent<ConnectionFailedEventArgs>;

public class ConnectionFailedEventArgs
{
    public IServer Server { get; set; }
    public string Error { get; set; }
}
