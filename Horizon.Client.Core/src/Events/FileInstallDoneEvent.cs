/*
 * Prism event whose arguments hold optional plugin info and an optional server, both set through
 * properties.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Events;

namespace Horizon.Client.Events;

public class FileInstallDoneEvent : PubSubEvent<FileInstallDoneEventArgs> { }

public class FileInstallDoneEventArgs
{
    public IHorizonPluginInfo? Info { get; set; }
    public IServer? Server { get; set; }
}
