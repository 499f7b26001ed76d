/*
 * Declares two Prism events, each with its own arguments class of settable properties: one carries
 * a folder name plus a done-action value, the other carries a single boolean Enter flag.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class EntitlementFolderUpdateEvent: PubSubEvent<EntitlementFolderUpdateEventArgs> { }

public class EnterFolderEntitlementsViewEvent : PubSubEvent<EnterFolderEntitlementsViewEventArgs> { }

public class EntitlementFolderUpdateEventArgs
{
    public string? EntitlementFolderName { get; set; }
    public EntitlementFolderDoneActions DoneActionType { get; set; }
}

public class EnterFolderEntitlementsViewEventArgs
{
    public bool Enter { get; set; }
}
