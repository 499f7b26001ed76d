/*
 * Launches a server's only desktop automatically when the server has single auto connect enabled.
 * Prepare ignores application sessions and builds a launch request, carrying the server's
 * parametric preference, only when exactly one entitlement is left. Handle runs that request at
 * most once and marks the handler done.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Models.Requests;
using Microsoft.Extensions.Logging;
using System.Linq;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.EntitlementActionSchedule;

public class SingleAutoLaunchHandler : EnforcedLaunchHandler
{
    private IEntitlementAction? launchRequest = null;

    public SingleAutoLaunchHandler(ILogger logger, IServer server, IServerService serverService) : base(logger, server, serverService)
    {
    }

    protected override void Prepare()
    {
        if (!this.server.SingleAutoConnectEnabled)
        {
            this.logger.LogDebug("SingleAutoLaunchHandler SingleAutoConnect is not enabled.");
            return;
        }

        // An unsent request is kept rather than rebuilt. For example, a desktop DesktopA plus an
        // application session leaves only DesktopA, which is requested; two desktops leave no
        // request.
        if (this.launchRequest == null)
        {
            var entitlements = server.GetEntitlements().Where(item => !item.IsApplicationSession).ToList();
            if (entitlements?.Count == 1)
            {
                string theOnlyEntitlement = entitlements[0].Name;

                logger.LogDebug($"SingleAutoLaunchHandler Request launch for '{theOnlyEntitlement}'.");
                launchRequest = new EntitlementLaunchRequest(this.serverService)
                {
                    Entitlement = theOnlyEntitlement,
                    ParametricPreference = this.server.ParametricPreference
                };
            }
        }
    }

    protected override bool Handle()
    {
        if (launchRequest == null)
        {
            IsDone = true;
            return false;
        }

        logger.LogDebug($"SingleAutoLaunchHandler Handle launch for '{launchRequest.Entitlement}'.");
        launchRequest.Execute(server);
        launchRequest = null;

        IsDone = true;
        // Returns false even after a launch, the same result as when there was nothing to launch.
        return false;
    }

    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel();
        launchRequest = null;
    }
}
