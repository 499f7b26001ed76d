/*
 * Launches the auto-connect desktop. Prepare picks a desktop, unless the parametric preference
 * already names an entitlement, and stores a launch request for it. Handle executes any stored
 * request, clears it and marks the handler done, so each stored request runs at most once.
 */
namespace Horizon.Client.Models.EntitlementActionSchedule;

using System.Linq;
using Contracts;
using Extensions;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Requests;

public class DesktopAutoLaunchHandler : EnforcedLaunchHandler
{
    private readonly IEventAggregator eventAggregator;
    /// <summary>
    /// Null means there is nothing to launch; Handle treats that as finished and returns false.
    /// </summary>
    private IEntitlementAction launchRequest;

    public DesktopAutoLaunchHandler(ILogger logger, IServer server,
        IServerService serverService, IEventAggregator eventAggregator) : base(logger, server, serverService)
    {
        this.eventAggregator = eventAggregator;
    }

    protected override void Prepare()
    {
        // An entitlement named in the parametric preference takes priority, so auto-connect is
        // skipped and any stored request is dropped.
        if (!string.IsNullOrEmpty(server.ParametricPreference?.Entitlement))
        {
            logger.For(nameof(Prepare),
                    46)
                .Debug("Auto connect to desktop is suppressed due to entitlement {entitlement} specified.",
                    server.ParametricPreference?.Entitlement);
            launchRequest = null;
        }
        else
        {
            // A desktop entitlement flagged as auto-connect for this server wins over the
            // preference-based auto-connect desktop, which is consulted only as a fallback.
            var doAutoConnect = server.GetEntitlements()
                .FirstOrDefault(item => item.IsDesktop && item.IsAutoConnect(server));

            if (doAutoConnect == null)
            {
                doAutoConnect = server.GetPreferenceAutoConnectDesktop();
            }

            if (doAutoConnect != null)
            {
                logger.For(nameof(Prepare),
                        62)
                    .Debug("Auto connect to desktop requested " + doAutoConnect.Name + "!");

                launchRequest =
                    new EntitlementLaunchRequest(serverService)
                    {
                        Entitlement = doAutoConnect.Name
                    };
            }
            else if (!string.IsNullOrEmpty(server.Preference?.DefaultDesktopName))
            {
                // A configured default desktop with no matching entitlement is reported through
                // EntitlementNotFoundEvent instead of being ignored.
                logger.For(nameof(Prepare),
                        73)
                    .Debug("Auto connect to desktop {desktop} skipped: no matching desktop entitlement was found.",
                        server.Preference.DefaultDesktopName);

                eventAggregator.GetEvent<EntitlementNotFoundEvent>().Publish();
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

        logger.LogDebug("DesktopAutoLaunchHandler Handle launch for " + launchRequest.Entitlement + "!");
        launchRequest.Execute(server);

        launchRequest = null;
        IsDone = true;
        return true;
    }

    public override void Cancel(bool isReAuthentication = false)
    {
        base.Cancel(false);

        launchRequest = null;
    }
}
