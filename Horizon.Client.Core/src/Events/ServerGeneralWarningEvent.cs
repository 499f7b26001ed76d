/*
 * Prism event for general server warnings, carrying the server, a warning kind and a message.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ServerGeneralWarningEvent : PubSubEvent<ServerGeneralWarningEventArgs>;

public class ServerGeneralWarningEventArgs
{
    public IServer Server { get; set; }
    public ErrorTypes Kind { get; set; }
    public string Message { get; set; }
}
