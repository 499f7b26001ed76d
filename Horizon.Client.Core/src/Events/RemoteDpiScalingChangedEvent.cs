/*
 * Prism event whose arguments hold an optional entitlement and an integer DPI value, both set
 * through properties.
 */
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class RemoteDpiScalingChangedEvent : PubSubEvent<RemoteDpiScalingChangedEventArgs>
    {
    }

    public class RemoteDpiScalingChangedEventArgs
    {
        public IHorizonEntitlement? Entitlement { get; set; }
        public int DPI { get; set; }
    }
}
