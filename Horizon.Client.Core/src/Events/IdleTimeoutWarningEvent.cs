/*
 * Prism event whose arguments wrap one optional server, set through a property.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class IdleTimeoutWarningEvent : PubSubEvent<IdleTimeoutWarningEventArgs> { }

public class IdleTimeoutWarningEventArgs
{
    public IServer? Server { get; set; }
}
