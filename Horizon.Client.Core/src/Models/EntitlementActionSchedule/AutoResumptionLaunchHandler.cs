/*
 * Reconnects application sessions through the server's resumption monitor. Prepare does nothing.
 * Handle returns false when the server or its monitor is null, and otherwise returns what
 * ReconnectToAppSession reports.
 */
namespace Horizon.Client.Models.EntitlementActionSchedule;

using Horizon.Client.Contracts;
using Microsoft.Extensions.Logging;

public class AutoResumptionLaunchHandler : EnforcedLaunchHandler
{
    public AutoResumptionLaunchHandler(ILogger logger, IServer server, 
        IServerService serverService) : base(logger, server, serverService) { }

    protected override void Prepare()
    {
    }

    protected override bool Handle()
    {
        return server?.ApplicationResumptionMonitor?.ReconnectToAppSession() ?? false;
    }

    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel(false);
    }
}
