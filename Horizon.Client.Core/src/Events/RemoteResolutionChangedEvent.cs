/*
 * Prism event whose payload is a RemoteResolutionChangedEventArgs instance passed to subscribers.
 */
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class RemoteResolutionChangedEvent : PubSubEvent<RemoteResolutionChangedEventArgs>
    {
    }
}
