/*
 * Prism event for updated shortcuts, carrying the server and whether the shortcuts are installed.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ShortcutsUpdatedEvent : PubSubEvent<ShortcutsUpdatedEventArgs>;

public class ShortcutsUpdatedEventArgs
{
    public IServer Server { get; set; }
    public bool IsInstalled { get; set; }
}
