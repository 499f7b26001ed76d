/*
 * Prism event asking to show an error message and then log off the given server.
 */
using Horizon.Client.Contracts;
using Prism.Events;

namespace Horizon.Client.Events;

public class ShowErrorAndLogoffServerEvent : PubSubEvent<ShowErrorAndLogoffServerEventArgs>;

public class ShowErrorAndLogoffServerEventArgs
{
    public IServer Server { get; set; }
    public string ErrorMessage { get; set; }
}
