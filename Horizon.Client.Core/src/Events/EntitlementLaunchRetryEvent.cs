/*
 * Prism event whose arguments carry an optional entitlement id, an unsigned retry timeout in
 * seconds and an optional server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class EntitlementLaunchRetryEvent : PubSubEvent<EntitlementLaunchRetryEventArgs> { }

public class EntitlementLaunchRetryEventArgs
{
    public string? EntitlementId { get; set; }

    public uint RetryTimeoutSeconds { get; set; }

    public IServer? Server { get; set; }
}
