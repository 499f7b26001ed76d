/*
 * Launches the desktop named by group policy, once. Prepare builds a launch request only when a
 * policy desktop name is set, and then also switches the server service to enforced background
 * mode. Handle runs that request at most once and marks the handler done either way, so the
 * scheduler releases it afterwards.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Models.Requests;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.EntitlementActionSchedule;

public class GPOLockedLaunchHandler : EnforcedLaunchHandler
{
    private readonly IGroupPolicies groupPolicies;
    private IEntitlementAction? launchRequest = null;

    public GPOLockedLaunchHandler(ILogger logger, IServer server, IServerService serverService, IGroupPolicies groupPolicies) : base(logger, server, serverService)
    {
        this.groupPolicies = groupPolicies;
    }

    protected override void Prepare()
    {
        if (groupPolicies.DesktopName != null)
        {
            serverService.IsBackgroundEnforced = true;
            serverService.IsBackground = true;

            logger.LogDebug($"GPOLockedLaunchHandler Request launch for {groupPolicies.DesktopName}!");
            launchRequest = new EntitlementLaunchRequest(serverService)
            {
                Entitlement = groupPolicies.DesktopName,
            };
        }
    }

    protected override bool Handle()
    {
        if (launchRequest == null)
        {
            logger.LogDebug($"GPOLockedLaunchHandler No Action required!");
            // Having nothing to launch still counts as done, and the false result keeps the
            // scheduler from cancelling other launches.
            IsDone = true;
            return false;
        }

        logger.LogDebug($"GPOLockedLaunchHandler Handle launch for {launchRequest.Entitlement}!");
        // Returning true after this launch makes the scheduler cancel every other pending launch.
        launchRequest.Execute(server);
        launchRequest = null;
        IsDone = true;
        return true;
    }

    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel();
        // Drops an unsent request, so a later Handle only marks the handler done.
        launchRequest = null;
    }
}
