/*
 * Launches the first entitlement that is both a desktop and marked for auto-connect, once, unless
 * the server's parametric preference already names an entitlement. Prepare builds and stores the
 * launch request. Handle executes it, clears it and sets IsDone whether or not anything ran, so
 * the scheduler frees this handler after its first pass. Cancel drops any stored request.
 */
using Microsoft.Extensions.Logging;
using System.Linq;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Requests;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    /// <summary>
    /// Desktop auto launch handler.
    /// </summary>
    public class DesktopAutoLaunchHandler : EnforcedLaunchHandler {
        private IEntitlementAction launchRequest;

        /// <summary>
        /// DesktopAutoLaunchHandler constructor.
        /// </summary>
        public DesktopAutoLaunchHandler(ILogger logger, IServer server,
                                        IServerService serverService) : base(logger, server, serverService) {
        }

        /// <summary>
        /// Prepare
        /// </summary>
        protected override void Prepare() {
            // An entitlement named by the parametric preference takes precedence, so auto-connect
            // is skipped and Handle will report false.
            if (!string.IsNullOrEmpty(server.ParametricPreference?.Entitlement)) {
                logger.For().Debug("Auto connect to desktop is suppressed due to entitlement {entitlement} specified.", server.ParametricPreference?.Entitlement);
                launchRequest = null;
                return;
            }
            // Only the first match in GetEntitlements order is used; with no match, launchRequest
            // is left as it was.
            var entitlement = server.GetEntitlements().Where((item) => {
                return item.IsDesktop && item.IsAutoConnect;
            }).FirstOrDefault();
            if (entitlement != null) {
                logger.For().Debug("Auto connect to desktop requested " + entitlement.Name + "!");
                launchRequest = new EntitlementLaunchRequest(serverService) {
                    Entitlement = entitlement.Name
                };
            }
        }

        /// <summary>
        /// Handle
        /// </summary>
        /// <returns></returns>
        protected override bool Handle() {
            // IsDone is set even when there is nothing to launch, which makes this a one-shot
            // handler that the scheduler's Clear discards.
            if (launchRequest == null) {
                IsDone = true;
                return false;
            }
            logger.LogDebug("DesktopAutoLaunchHandler Handle launch for " + launchRequest.Entitlement + "!");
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
