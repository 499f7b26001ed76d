/*
 * Prism event whose arguments carry an optional entitlement, a desktop layout value and integer
 * custom width and height; the integers stay zero when a publisher leaves them unset.
 */
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events
{
    public class DesktopLayoutChangedEvent : PubSubEvent<DesktopLayoutChangedEventArgs> { }

    public class DesktopLayoutChangedEventArgs
    {
        public IHorizonEntitlement? Entitlement { get; set; }
        public HorizonDesktopLayout DesktopLayout { get; set; }
        public int CustomWidth { get; set; }
        public int CustomHeight { get; set; }
    }
}
