/*
 * Prism event carrying an optional server and an optional message through a settable arguments
 * object.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class NetworkValidationFailedEvent : PubSubEvent<NetworkValidationFailedEventArgs> { }

public class NetworkValidationFailedEventArgs
{
    public IServer? Server { get; set; }
    public string? Message { get; set; }
}
