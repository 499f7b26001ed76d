/*
 * Runs the client in kiosk mode: Startup brings up the client service and then the server service,
 * and the overridden server and session callbacks turn each connection stage into a navigation of
 * MainRegion. Every callback runs the base handler first and only then navigates, so the base
 * behaviour is kept and the kiosk screen is added on top. The progress screens use fixed kiosk
 * view names, while the failure screens take their names from IViewsService. Both Shutdown and a
 * server logout end in the same server-service shutdown call.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;

namespace Horizon.Client.Services;

/// <summary>
/// Kiosk mode: the window shows, the client and server services start so the queued connect and
/// launch run, showing their progress screens and failures, and the client quits once the server
/// logs out.
/// </summary>
internal class KioskAppService : BaseApplicationService
{
    /// <summary>
    /// Declared nullable, and every use goes through ?., so a missing logger only skips the debug
    /// lines.
    /// </summary>
    private readonly ILogger? logger;
    private readonly IClientService clientService;
    private readonly IServerService serverService;
    private readonly IRegionService regionService;
    private readonly IViewsService viewsService;

    public KioskAppService(
        IClientService clientService,
        IServerService serverService,
        IRegionService regionService,
        IViewsService viewsService,
        INotificationService notificationService,
        ILoggerFactory loggerFactory,
        IGroupPolicies groupPolicies)
        : base(loggerFactory, groupPolicies, notificationService)
    {
        logger = loggerFactory.GetLogger<KioskAppService>();
        this.clientService = clientService;
        this.serverService = serverService;
        this.regionService = regionService;
        this.viewsService = viewsService;
    }

    public override bool CanShowMainWindow => true;

    public override bool Startup()
    {
        logger?.For().Debug("Starting {service} ...", nameof(KioskAppService));

        // If the client service does not start, the server service is never started and the caller
        // gets false.
        if (!clientService.Startup())
        {
            return false;
        }

        // Its result is not checked, so Startup reports true as soon as the client service is up.
        serverService.Startup();
        return true;
    }

    public override void Shutdown()
    {
        serverService.Shutdown(true);
    }

    public override void OnServerLoggedOut(IServer server)
    {
        // server may be null here; the ?. keeps the log call from throwing.
        logger?.For().Debug("{server}", server?.Uri);

        // A logout ends the server service exactly as Shutdown does.
        serverService.Shutdown(true);
    }

    public override void OnServerConnecting(IServer server)
    {
        base.OnServerConnecting(server);
        // This kiosk view gets the lower-case key "server", while the failure views get "Server";
        // each target view must read the spelling passed to it.
        regionService.NavigateTo("KioskConnectingView", "MainRegion", new NavigationParameters { { "server", server } });
    }

    public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
    {
        base.OnServerConnectionFailed(args);
        regionService.NavigateTo(viewsService.ConnectFailedView, "MainRegion", new NavigationParameters { { "Error", args.Error }, { "Server", args.Server } });
    }

    public override void OnServerDisconnectRequest(ServerDisconnectRequestEventArgs args)
    {
        base.OnServerDisconnectRequest(args);
        // Instead of showing a screen, the kiosk tells the server to disconnect as soon as the
        // request arrives.
        args.Server.Disconnect(false);
    }

    public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
    {
        base.OnServerAuthenticationFailed(args);
        regionService.NavigateTo(viewsService.AuthenticationFailedView, "MainRegion", new NavigationParameters { { "Server", args.Server }, { "Error", args.Error } });
    }

    public override void OnSessionLaunching(SessionLaunchingEventArgs args)
    {
        base.OnSessionLaunching(args);
        // Only the entitlement's Id is passed as "launchItem", not the entitlement object.
        regionService.NavigateTo("KioskLaunchingView", "MainRegion", new NavigationParameters { { "server", args.Server }, { "launchItem", args.Entitlement.Id } });
    }

    public override void OnSessionLaunchFailed(LaunchFailedEventArgs args)
    {
        base.OnSessionLaunchFailed(args);
        regionService.NavigateTo(viewsService.LaunchFailedView, "MainRegion", new NavigationParameters { { "Error", args.ErrorMessage }, { "Server", args.Server } });
    }
}
