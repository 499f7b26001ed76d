/*
 * Pre-launches application sessions one at a time when the server allows pre-launch. Prepare
 * filters the server's entitlements into pendingItems once per cycle, and each Execute then
 * launches the head of that list. When the list is empty, Handle marks the handler done and resets
 * the list to null, so a later cycle filters again. If pre-launch is not allowed, the list stays
 * null and the first Handle ends the cycle.
 */
namespace Horizon.Client.Models.EntitlementActionSchedule;

using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;

public class AutoPreLaunchHandler : EnforcedLaunchHandler
{
    /// <summary>
    /// Null means no cycle is in progress. An empty list, which Cancel leaves behind, means the
    /// cycle ends on the next Handle.
    /// </summary>
    private IList<IHorizonEntitlement> pendingItems;

    public AutoPreLaunchHandler(ILogger logger, IServer server,
        IServerService serverService) : base(logger, server, serverService) { }

    protected override void Prepare()
    {
        if (!server.IsPreLaunchAllowed)
        {
            logger.LogInformation("AutoPreLaunchHandler: Will not pre-launch for unqualified launch modes.");
            return;
        }
        
        // Prepare & store pendingItems
        if (pendingItems == null)
        {
            pendingItems = server.GetEntitlements()
                .Where(item => item.IsApplicationSession && item.CanPreLaunch
                    && item.ConnectionState is not HorizonEntitlementConnectionState.Connected)
                .ToList();

            logger.LogInformation($"AutoPreLaunchHandler: Will pre-launch {pendingItems.Count} application sessions.");
        }
    }

    protected override bool Handle()
    {
        // Example: three eligible sessions give three calls that return true, then a fourth call
        // that returns false with IsDone set.
        if (pendingItems?.Count > 0)
        {
            var entitlement = pendingItems[0];
            pendingItems.RemoveAt(0);

            logger.LogInformation("AutoPreLaunchHandler: Will pre-launch session '" +
                                  entitlement.Id + "'.");
            
            server.RequestPreLaunch(entitlement);
            return true;
        }

        IsDone = true;
        pendingItems = null;
        return false;
    }

    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel(false);

        pendingItems?.Clear();
    }
}
