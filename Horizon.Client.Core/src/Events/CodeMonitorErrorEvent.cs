/*
 * Prism event carrying an optional server and an optional message in a settable arguments object.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class CodeMonitorErrorEvent : PubSubEvent<CodeMonitorErrorEventArgs> { }

public class CodeMonitorErrorEventArgs
{
    public IServer? Server { get; set; }
    public string? Message { get; set; }
}
