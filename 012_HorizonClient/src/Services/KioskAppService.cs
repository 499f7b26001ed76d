using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Services;

/// <summary>
/// Kiosk mode: the window shows, the client and server services start so the queued connect and
/// launch run, and the client quits once the server logs out.
/// </summary>
internal class KioskAppService : BaseApplicationService
{
    private readonly ILogger? logger;
    private readonly IClientService clientService;
    private readonly IServerService serverService;

    public KioskAppService(
        IClientService clientService,
        IServerService serverService,
        INotificationService notificationService,
        ILoggerFactory loggerFactory,
        IGroupPolicies groupPolicies)
        : base(loggerFactory, groupPolicies, notificationService)
    {
        logger = loggerFactory.GetLogger<KioskAppService>();
        this.clientService = clientService;
        this.serverService = serverService;
    }

    public override bool CanShowMainWindow => true;

    public override bool Startup()
    {
        logger?.For().Debug("Starting {service} ...", nameof(KioskAppService));

        if (!clientService.Startup())
        {
            return false;
        }

        serverService.Startup();
        return true;
    }

    public override void Shutdown()
    {
        serverService.Shutdown(true);
    }

    public override void OnServerLoggedOut(IServer server)
    {
        logger?.For().Debug("{server}", server?.Uri);

        serverService.Shutdown(true);
    }
}
