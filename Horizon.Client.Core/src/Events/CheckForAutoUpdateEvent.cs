using Prism.Events;

namespace Horizon.Client.Events
{
    /// <summary>
    /// Event raised when initial check for client application auto update from Horizon Client auto update class.
    /// 
    /// IMPORTANT: This event can only be raised once per client identifier, calling it multiple times can lead to major JeOS Status Service issues.
    /// </summary>
    public class CheckForAutoUpdateEvent : PubSubEvent { }
}
