/*
 * Prism event with an arguments object holding only an optional server reference.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class FileInstallAllDoneEvent : PubSubEvent<FileInstallAllDoneEventArgs> { }

public class FileInstallAllDoneEventArgs
{
    public IServer? Server { get; set; }
}
