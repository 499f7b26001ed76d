/*
 * Prism event carrying a server and a progress message text while resuming after a wake-up.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ResumingFromWakeUpProgressEvent : PubSubEvent<ResumingFromWakeUpProgressEventArgs>;

public class ResumingFromWakeUpProgressEventArgs
{
    public IServer Server { get; set; }
    public string Message { get; set; }
}
