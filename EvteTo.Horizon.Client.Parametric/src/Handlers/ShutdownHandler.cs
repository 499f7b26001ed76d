/*
 * Handles the shutdown option and returns NoError whenever it is set. At startup the start
 * arguments are broadcast through the process identity service; otherwise a ShutdownEvent is
 * published through the event aggregator instead.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class ShutdownHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IProcessIdentity processIdentity;

        public ShutdownHandler(IEventAggregator eventAggregator, IProcessIdentity processIdentity)
        {
            this.eventAggregator = eventAggregator;
            this.processIdentity = processIdentity;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options.Shutdown != true)
            {
                return null;
            }

            if (options.IsStartup)
            {
                processIdentity.BroadcastMessage(options.StartArgs);
            }
            else
            {
                eventAggregator.GetEvent<ShutdownEvent>().Publish();
            }

            return ExitCode.NoError;
        }
    }
}
