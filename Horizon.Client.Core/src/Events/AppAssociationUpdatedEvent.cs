/*
 * Prism event whose arguments object pairs an optional server with a registration flag.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class AppAssociationUpdatedEvent : PubSubEvent<AppAssociationUpdatedEventArgs>
{
}

public class AppAssociationUpdatedEventArgs
{
    public IServer? Server { get; set; }
    public bool IsRegistered { get; set; }
}
