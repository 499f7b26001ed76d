/*
 * Prism event whose arguments bundle an optional server, an integer warning time and an optional
 * warning message, all set through properties.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class BrokerSessionTimeoutWarningEvent: PubSubEvent<BrokerSessionTimeoutWarningEventArgs>
{
}

public class BrokerSessionTimeoutWarningEventArgs
{
    public IServer? Server { get; set; }
    public int WarningTime { get; set; }
    public string? WarningMessage { get; set; }
}
