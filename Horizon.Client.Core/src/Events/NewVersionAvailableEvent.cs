/*
 * Prism event whose payload is a client version value from the SDK.
 */
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class NewVersionAvailableEvent : PubSubEvent<HorizonClientVersion> { }
}
