/*
 * Handles the Shutdown option: at startup it forwards the raw arguments through the process
 * identity's broadcast, otherwise it publishes ShutdownEvent in this process; it returns true when
 * Shutdown is set and false otherwise.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Parametrics.Options;
using Prism.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class ShutdownHandler(IEventAggregator eventAggregator, IProcessIdentity processIdentity) : IParametricHandler
    {
        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if(options.Shutdown != true)
            {
                return false;
            }

            if (request.IsStartup)
            {
                // In background mode, need to inform the running client to shutdown.
                processIdentity.BroadcastMessage(request.Args);
            }
            else
            {
                // Not at startup, so the shutdown is signalled through the event aggregator inside
                // this running client.
                eventAggregator.GetEvent<ShutdownEvent>().Publish();
            }

            return true;
        }
    }
}
