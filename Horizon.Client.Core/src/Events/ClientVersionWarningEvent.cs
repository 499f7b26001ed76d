/*
 * Prism event whose arguments bundle an optional server with an optional title and warning text,
 * all set through properties.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ClientVersionWarningEvent : PubSubEvent<ClientVersionWarningEventArgs> { }

public class ClientVersionWarningEventArgs
{
    public IServer? Server { get; set; }
    public string? Title { get; set; }
    public string? Warning { get; set; }
}
