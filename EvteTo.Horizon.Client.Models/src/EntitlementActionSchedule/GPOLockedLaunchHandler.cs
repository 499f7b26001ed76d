/*
 * Launches the desktop named by group policy when one is set, in the background. Prepare marks the
 * server service as background-enforced and builds a launch request for that name; Handle executes
 * it once, clears it and sets IsDone. When Handle returns true, the scheduler cancels all other
 * launch handlers, so this launch wins over every later one.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    /// <summary>
    /// GPO Locked launch handler.
    /// </summary>
    public class GPOLockedLaunchHandler : EnforcedLaunchHandler {
        private readonly IGroupPolicies groupPolicies;
        private IEntitlementAction launchRequest;

        /// <summary>
        /// GPOLockedLaunchHandler constructor.
        /// </summary>
        public GPOLockedLaunchHandler(ILogger logger, IServer server,
                                      IServerService serverService,
                                      IGroupPolicies groupPolicies) : base(logger, server, serverService) {
            this.groupPolicies = groupPolicies;
        }

        /// <summary>
        /// Prepare
        /// </summary>
        protected override void Prepare() {
            // Any non-null name counts; without one, Prepare leaves launchRequest as it was.
            if (groupPolicies.DesktopName != null)
            {
                // Both flags are set before the request exists, so the launch created below runs
                // as an enforced background launch.
                serverService.IsBackgroundEnforced = true;
                serverService.IsBackground = true;
                logger.LogDebug("GPOLockedLaunchHandler Request launch for " + groupPolicies.DesktopName + "!");
                launchRequest = new EntitlementLaunchRequest(serverService) {
                    Entitlement = groupPolicies.DesktopName
                };
            }
        }

        /// <summary>
        /// Handle
        /// </summary>
        /// <returns></returns>
        protected override bool Handle() {
            if (launchRequest == null) {
                logger.LogDebug("GPOLockedLaunchHandler No Action required!");
                // Nothing to launch still sets IsDone, so the scheduler releases this handler
                // after one pass.
                IsDone = true;
                return false;
            }
            logger.LogDebug("GPOLockedLaunchHandler Handle launch for " + launchRequest.Entitlement + "!");
            launchRequest.Execute(server);
            launchRequest = null;
            IsDone = true;
            return true;
        }

        /// <summary>
        /// Cancel
        /// </summary>
        /// <param name="isReAuthentication"></param>
        public override void Cancel(bool isReAuthentication = false) {
            base.Cancel();
            launchRequest = null;
        }
    }
}
