/*
 * Prism event whose arguments are public fields: an optional error message and an optional server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class LaunchFailedEvent : PubSubEvent<LaunchFailedEventArgs>
    {
    }

    public class LaunchFailedEventArgs
    {
        public string? ErrorMessage;
        public IServer? Server;
    }
}
