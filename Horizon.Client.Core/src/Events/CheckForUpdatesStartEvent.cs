using Prism.Events;

namespace Horizon.Client.Events
{
    /// <summary>
    /// Event raised to indicate that horizon client check for update by calling `generic_check_for_update_worker` API
    /// </summary>
    public class CheckForUpdatesStartEvent : PubSubEvent { }
}
