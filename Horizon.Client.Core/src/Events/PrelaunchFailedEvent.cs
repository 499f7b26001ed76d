/*
 * Prism event with field-based arguments: an optional error message and an optional server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class PrelaunchFailedEvent : PubSubEvent<PrelaunchFailedEventArgs> { }

public class PrelaunchFailedEventArgs
{
    public string? ErrorMessage;
    public IServer? Server;
}
