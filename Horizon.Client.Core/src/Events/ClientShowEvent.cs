using Prism.Events;

namespace Horizon.Client.Events
{
    /// <summary>
    /// Event raised when Horizon Client Wayland needs to request to GNOME to show all remote app windows.
    /// 
    /// IMPORTANT: This event only used by Horizon Client Wayland singleton instance.
    /// </summary>
    public class ClientShowEvent: PubSubEvent {}
}
