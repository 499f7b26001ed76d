/*
 * Server action that raises NetworkValidationFailedEvent for a server together with a message. The
 * values are set once in the constructor, and EntitlementAction and ParametricPreference are
 * always null. Invoke publishes the event args and always returns true, however subscribers
 * respond.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;

namespace Horizon.Client.Models.Requests
{
    internal class NetworkValidationFailedConfirm : IServerAction
    {
        private readonly IEventAggregator eventAggregator;
        public IServer Server { get; private set; }
        public IEntitlementAction EntitlementAction => null;
        public IParametricPreference ParametricPreference => null;
        public string Message { get; private set; }

        public NetworkValidationFailedConfirm(IServer server,
            IEventAggregator eventAggregator, string message)
        {
            this.eventAggregator = eventAggregator;
            Server = server;
            Message = message;
        }

        public bool Invoke()
        {
            eventAggregator.GetEvent<NetworkValidationFailedEvent>().Publish(new NetworkValidationFailedEventArgs { Server = Server , Message = Message});
            return true;
        }
    }
}
