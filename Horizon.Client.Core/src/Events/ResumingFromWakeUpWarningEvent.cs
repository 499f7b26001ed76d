/*
 * Prism event carrying a wake-up warning for a server, made of a title and information text, plus
 * a QuitClient flag for subscribers.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ResumingFromWakeUpWarningEvent : PubSubEvent<ResumingFromWakeUpWarningEventArgs>;

public class ResumingFromWakeUpWarningEventArgs
{
    public IServer Server { get; set; }
    public string Title { get; set; }
    public string Information { get; set; }
    public bool QuitClient { get; set; }
}
