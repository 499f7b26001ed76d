/*
 * Prism event whose arguments expose an optional error message and an optional server as fields.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class NotInComplianceErrorEvent : PubSubEvent<NotInComplianceErrorEventArgs> { }

public class NotInComplianceErrorEventArgs
{
    public string? ErrorMessage;
    public IServer? Server;
}
