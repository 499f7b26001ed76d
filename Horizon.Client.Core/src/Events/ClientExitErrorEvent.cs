/*
 * Prism event carrying a title, a message and an exit code, all nullable so a publisher may leave
 * any unset.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ClientExitErrorEvent : PubSubEvent<ClientExitErrorEventArgs> { }

public class ClientExitErrorEventArgs
{
    public string? Title { get; set; }
    public string? Message { get; set; }
    public ExitCode? ExitCode { get; set; }
}
