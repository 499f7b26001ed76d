/*
 * Prism event whose arguments hold an optional server and an optional message, both filled by
 * publishers through setters.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class BrokerUnsupportedVersionErrorEvent : PubSubEvent<BrokerUnsupportedVersionErrorEventArgs> { }

public class BrokerUnsupportedVersionErrorEventArgs
{
    public IServer? Server { get; set; }
    public string? Message { get; set; }
}
