/*
 * Server action that raises a broker session timeout notice through BrokerTimeoutEvent. It carries
 * the server and the message given at construction and has no entitlement action or parametric
 * preference. Invoke publishes both values together and always returns true.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class BrokerSessionTimeoutConfirm : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;
        public string Message { get; private set; }

        public BrokerSessionTimeoutConfirm(IServer server,
            IEventAggregator eventAggregator, string message)
        {
            this.eventAggregator = eventAggregator;
            Server = server;
            Message = message;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<BrokerTimeoutEvent>().Publish(new BrokerTimeoutEventArgs {Server = Server, Message = Message});
            return true;
        }
    }
}
