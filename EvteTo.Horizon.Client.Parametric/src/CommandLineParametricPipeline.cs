/*
 * Runs parsed command-line preferences through a fixed chain of handlers and returns the exit code
 * the chain produces. The constructor stores the injected services, and takes the group policies
 * and a logger from the application. Each call to Invoke builds a new chain with CreateHandler and
 * passes the preference to its head. CreateHandler links the handlers with Then, starting from the
 * shutdown handler and ending with the entitlement action handler, and hands the same service
 * instances to every handler that needs them.
 */
using System.CommandLine;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Parametric.Handlers;

using Microsoft.Extensions.Localization;

using Microsoft.Extensions.Logging;

using Prism.Events;

namespace EvteTo.Horizon.Client.Parametric;

/// <summary>
/// Parametric pipeline to process CLI arguments.
/// </summary>
public class CommandLineParametricPipeline : IParametricPipeline
{
    private readonly IGroupPolicies groupPolicies;
    private readonly IApplication app;
    private readonly IEventAggregator eventAggregator;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    private readonly IMonitorService monitorService;
    private readonly IProcessIdentity processIdentity;
    private readonly IStringLocalizer localizer;
    private readonly ILogger logger;
    private readonly ISupportInformation supportInformation;

    /// <summary>
    /// Initializes a new instance of the <see cref="CommandLineParametricPipeline"/> class.
    /// </summary>
    /// <param name="app">The client application.</param>
    /// <param name="eventAggregator">The event aggregator.</param>
    /// <param name="clientService">The ClientService.</param>
    /// <param name="serverService">The ServerService.</param>
    /// <param name="monitorService">The MonitorService.</param>
    /// <param name="processIdentity">The ProcessIdentity.</param>
    /// <param name="localizer">The Localizer.</param>
    /// <param name="supportInformation">The support information.</param>
    public CommandLineParametricPipeline(
        IApplication app,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService,
        IMonitorService monitorService,
        IProcessIdentity processIdentity,
        IStringLocalizer localizer,
        ISupportInformation supportInformation)
    {
        this.app = app;
        // Policies and the logger are read from the application once, here, so every chain built
        // later gets these same instances.
        groupPolicies = app.Policies;
        logger = app.GetLogger<CommandLineParametricPipeline>();
        this.eventAggregator = eventAggregator;
        this.clientService = clientService;
        this.serverService = serverService;
        this.monitorService = monitorService;
        this.processIdentity = processIdentity;
        this.localizer = localizer;
        this.supportInformation = supportInformation;
    }

    /// <summary>
    /// Invoke the pipeline.
    /// </summary>
    /// <param name="parametricPreference">The parametric preference.</param>
    /// <returns>The exit code.</returns>
    public ExitCode? Invoke(IParametricPreference parametricPreference)
    {
        // The "as" cast yields null when the preference is not a ParametricPreference, and that
        // null is what the chain receives. A fresh chain is built on every call, so handlers keep
        // no state between invocations.
        return CreateHandler().Invoke(parametricPreference as ParametricPreference);
    }

    internal ParametricHandler<ParametricPreference> CreateHandler()
    {
        var shutdownHandler = new ShutdownHandler(eventAggregator, processIdentity);
        // The order of the Then calls sets the order of the chain. The value returned at the end
        // is discarded, because the caller needs the first handler, not the last one linked.
        _ = shutdownHandler.Then(new UninstallHandler(serverService))
                           .Then(new LanguageHandler(app, logger))
                           .Then(new PrintEnvironmentInfoHandler(clientService, logger))
                           .Then(new ListMonitorsHandler(monitorService))
                           .Then(new ServerUrlHandler(app, localizer))
                           .Then(new AppManagementHandler(logger, groupPolicies))
                           .Then(new KioskHandler(clientService, groupPolicies, logger))
                           .Then(new NonInteractiveHandler(logger, groupPolicies))
                           .Then(new UseExistingHandler(processIdentity, groupPolicies))
                           .Then(new SupportTextHandler(supportInformation))
                           .Then(new EntitlementActionHandler(app, serverService, eventAggregator));

        // The head is returned so that Invoke enters the chain at the shutdown handler.
        return shutdownHandler;
    }
}
