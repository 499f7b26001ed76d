/*
 * Queues launches that carry a parametric preference or the high-priority flag and starts them in
 * arrival order, one per Handle call. While group policy names a locked desktop, it accepts no
 * requests. Cancel normally empties the queue, but keeps the newest request when that request came
 * from a URI and the cancel is not for re-authentication.
 */
using System.Collections.Concurrent;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Models.Requests;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models.EntitlementActionSchedule;

public class ParametricLaunchHandler : EnforcedLaunchHandler
{
    private readonly IGroupPolicies groupPolicies;
    private readonly IEventAggregator eventAggregator;
    private ConcurrentQueue<IEntitlementAction> launchRequests = new ConcurrentQueue<IEntitlementAction>();
    public ParametricLaunchHandler(ILogger logger, IServer server, IServerService serverService, IGroupPolicies groupPolicies, IEventAggregator eventAggregator) : base(logger, server, serverService)
    {
        this.groupPolicies = groupPolicies;
        this.eventAggregator = eventAggregator;
    }

    protected override void Prepare()
    {
    }

    protected override bool Handle()
    {
        logger.LogDebug($"ParametricLaunchHandler.Handle");
        // Takes one request per call; an entry with no entitlement is dropped and reported as no
        // launch.
        if (launchRequests.TryDequeue(out var request))
        {
            if (string.IsNullOrEmpty(request!.Entitlement))
            {
                return false;
            }

            logger.LogDebug($"ParametricLaunchHandler Handle launch for '{request.Entitlement}'");
            // A failed launch publishes EntitlementNotFoundEvent but still returns true, because a
            // request was used up.
            if (!request.Execute(server))
            {
                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
            }
            return true;
        }
        return false;
    }

    public override void Cancel(bool isReAuthentication)
    {        
        if (launchRequests?.Count > 0)
        {
            // Only the newest request is examined. For example, with A then B queued and B
            // carrying a URI preference, a normal cancel leaves just B; if A were the URI request
            // instead, both would be removed.
            var lastAction = launchRequests.ToArray().Last();
            if (!isReAuthentication && lastAction is EntitlementLaunchRequest request)
            {
                if (request.ParametricPreference?.ParametricType == ParametricType.URI)
                {
                    logger.LogInformation($"URI request to launch '{request.Entitlement}' will be kept.");
                    launchRequests.Clear();
                    launchRequests.Enqueue(request);
                    return;
                }
            }

            base.Cancel();
            launchRequests?.Clear();
        }
        else
        {
            base.Cancel();
            launchRequests?.Clear();
        }

    }

    internal void RequestLaunch(IEntitlementAction request)
    {
        // Requests are dropped here, not kept for later.
        if (groupPolicies.DesktopName != null)
        {
            logger.LogDebug("ParametricLaunchHandler denies any launch request because GPO has locked desktop '{DesktopName}'.", groupPolicies.DesktopName);
            return;
        }

        logger.LogDebug("ParametricLaunchHandler Request launch for '{Entitlement}'", request.Entitlement);
        launchRequests.Enqueue(request);
    }
}
