/*
 * Server action that reports a broker with an unsupported version by publishing
 * BrokerUnsupportedVersionErrorEvent. The server and message are fixed at construction, and
 * EntitlementAction and ParametricPreference are always null. Invoke only publishes and returns
 * true, without checking whether any subscriber handled the event.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class BrokerUnsupportedVersionErrorAlert : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;
        public string Message { get; private set; }

        public BrokerUnsupportedVersionErrorAlert(IServer server,
            IEventAggregator eventAggregator, string message)
        {
            this.eventAggregator = eventAggregator;
            Server = server;
            Message = message;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<BrokerUnsupportedVersionErrorEvent>().Publish(new BrokerUnsupportedVersionErrorEventArgs { Server = Server, Message = Message });
            return true;
        }
    }
}
