/*
 * Server action that raises NotInComplianceErrorEvent for a server. The error text given at
 * construction is published as ErrorMessage alongside the server. EntitlementAction and
 * ParametricPreference are always null, and Invoke always returns true. Unlike the similar confirm
 * actions, the constructor takes the error before the event aggregator.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class ServerNotInComplianceConfirm : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        private string error;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;

        public ServerNotInComplianceConfirm(IServer server, string error,
            IEventAggregator eventAggregator)
        {
            this.eventAggregator = eventAggregator;
            this.error = error;
            Server = server;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<NotInComplianceErrorEvent>().Publish(new NotInComplianceErrorEventArgs { ErrorMessage = error, Server = Server });
            return true;
        }
    }
}
