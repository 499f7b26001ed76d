/*
 * Prism event whose arguments object wraps just one optional server reference.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class FileInstallInfoAllReadyEvent : PubSubEvent<FileInstallInfoAllReadyEventArgs> { }

public class FileInstallInfoAllReadyEventArgs
{
    public IServer? Server { get; set; }
}
