/*
 * Server action that raises CodeMonitorErrorEvent for a server with a message. Both values are
 * fixed at construction, and EntitlementAction and ParametricPreference are always null. Invoke
 * publishes the event args and always returns true, so the caller treats the action as handled
 * once it is published.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class CodeMonitorErrorConfirm : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;
        public string Message { get; private set; }

        public CodeMonitorErrorConfirm(IServer server,
            IEventAggregator eventAggregator, string message)
        {
            this.eventAggregator = eventAggregator;
            Server = server;
            Message = message;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<CodeMonitorErrorEvent>().Publish(new CodeMonitorErrorEventArgs { Server = Server ,Message = Message});
            return true;
        }
    }
}
