/*
 * Prism event whose arguments pair an optional server with an optional entitlement string, both
 * set through properties.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class EntitlementBrowseEvent : PubSubEvent<EntitlementBrowseEventArgs> { }

public class EntitlementBrowseEventArgs
{
    public IServer? Server { get; set; }
    public string? Entitlement { get; set; }
}
