/*
 * Runs a resolved URI preference through a fixed chain of handlers and returns the resulting exit
 * code. Each Invoke builds a new chain from the services captured at construction: server URL
 * first, then kiosk, use-existing and entitlement-action.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using System.CommandLine;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric {
    public class UriParametricPipeline : IParametricPipeline {
        private readonly IApplication app;
        private readonly IClientService clientService;
        private readonly IEventAggregator eventAggregator;
        private readonly IServerService serverService;
        private readonly IProcessIdentity processIdentity;
        private readonly IGroupPolicies groupPolicies;
        private readonly Microsoft.Extensions.Localization.IStringLocalizer localizer;
        private readonly ILogger logger;

        /// <summary>
        /// Execute the Horizon URI operation.
        /// </summary>
        /// <param name="parametricPreference"></param>
        /// <returns></returns>
        public ExitCode? Invoke(IParametricPreference parametricPreference) {
            ParametricHandler<ParametricPreference> handler = CreateHandler();
            // The as cast hands null to the chain when the preference is some other
            // IParametricPreference implementation.
            return handler.Invoke(parametricPreference as ParametricPreference);
        }

        /// <summary>
        /// Create the URI operation handler chain.
        /// </summary>
        /// <returns></returns>
        internal ParametricHandler<ParametricPreference> CreateHandler() {
            var handler = new Parametric.Handlers.ServerUrlHandler(app, localizer);
            handler.Then(new Parametric.Handlers.KioskHandler(clientService, groupPolicies, logger))
                   .Then(new Parametric.Handlers.UseExistingHandler(processIdentity, groupPolicies))
                   .Then(new Parametric.Handlers.EntitlementActionHandler(app, serverService, eventAggregator));

            // Only the head is returned; Invoke enters the chain there, and the other handlers are
            // attached behind it by Then.
            return handler;
        }

        public UriParametricPipeline(IApplication app, IClientService clientService, IEventAggregator eventAggregator, IServerService serverService,
                                        IProcessIdentity processIdentity, Microsoft.Extensions.Localization.IStringLocalizer localizer) {
            this.app = app;
            this.clientService = clientService;
            this.eventAggregator = eventAggregator;
            this.serverService = serverService;
            this.processIdentity = processIdentity;
            // Policies and the logger are read from app once, here. This means app must be
            // non-null, and a policies object replaced on app later is not seen.
            this.groupPolicies = app.Policies;
            this.localizer = localizer;

            logger = app.GetLogger<UriParametricPipeline>();
        }
    }
}
