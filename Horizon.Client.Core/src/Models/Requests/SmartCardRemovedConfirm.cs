/*
 * Server action that publishes SmartCardRemovedEvent with the server itself as the payload and no
 * message. EntitlementAction and ParametricPreference are always null, and Invoke always returns
 * true once the event is published.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class SmartCardRemovedConfirm : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;

        public SmartCardRemovedConfirm(IServer server, 
            IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            Server = server;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<SmartCardRemovedEvent>().Publish(Server);
            return true;
        }
    }
}
