/*
 * Queues user launch requests and executes them one at a time as an EnforcedLaunchHandler.
 * RequestLaunch enqueues a request unless a group policy names a desktop. Each Handle call
 * dequeues one request, executes it against the server and publishes EntitlementNotFoundEvent when
 * Execute returns false. Cancel runs the base cancellation and clears the queue.
 */
namespace Horizon.Client.Models.EntitlementActionSchedule;

using System.Collections.Concurrent;
using Extensions;
using Horizon.Client.Contracts;
using Events;
using Microsoft.Extensions.Logging;
using Prism.Events;

public class UserManualLaunchHandler : EnforcedLaunchHandler
{
    private readonly IGroupPolicies groupPolicies;
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Requests are handled first in, first out, one per Handle call.
    /// </summary>
    private ConcurrentQueue<IEntitlementAction> entitlementActions = new();

    public UserManualLaunchHandler(ILogger logger,
        IServer server,
        IServerService serverService,
        IGroupPolicies groupPolicies,
        IEventAggregator eventAggregator) : base(logger, server, serverService)
    {
        this.groupPolicies = groupPolicies;
        this.eventAggregator = eventAggregator;
    }

    protected override void Prepare()
    {
    }

    protected override bool Handle()
    {
        logger.LogDebug($"{nameof(UserManualLaunchHandler)}.{nameof(Handle)}");

        // Returns false for an empty queue and for a request with no entitlement, which is dropped
        // rather than re-queued; returns true whenever an entitlement was executed, even when it
        // was not found.
        if(entitlementActions.TryDequeue(out var entitlementAction))
        {
            if (string.IsNullOrEmpty(entitlementAction.Entitlement))
            {
                return false;
            }
            else
            {
                logger.LogDebug($"{nameof(UserManualLaunchHandler)} Handle launch for '{entitlementAction.Entitlement}'");

                if(!entitlementAction.Execute(server))
                    eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();

                return true;
            }
        }
        return false;
    }

    /// <summary>Clears the pending launch requests.</summary>
    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel();
        // Pending requests are discarded, not run later.
        entitlementActions.Clear();
    }

    internal void RequestLaunch(IEntitlementAction request)
    {
        // Any non-null DesktopName rejects the request; nothing is queued and the caller receives
        // no indication apart from the debug log.
        if (groupPolicies.DesktopName is not null)
        {
            logger.LogDebug("UserManualLaunchHandler denies any launch request because GPO has locked desktop '{DesktopName}'.",
                groupPolicies.DesktopName);
            return;
        }

        logger.LogDebug("UserManualLaunchHandler Request launch for '{Entitlement}'",
                request.Entitlement);
        entitlementActions.Enqueue(request);
    }
}
