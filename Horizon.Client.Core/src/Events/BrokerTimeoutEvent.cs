/*
 * Prism event carrying an optional server and an optional message in one settable arguments
 * object.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class BrokerTimeoutEvent : PubSubEvent<BrokerTimeoutEventArgs> { }

public class BrokerTimeoutEventArgs
{
    public IServer? Server { get; set; }
    public string? Message { get; set; }
}
