/*
 * Checks that a non-interactive launch, enabled by option or by group policy, has a server URL and
 * at least one usable logon method, then registers NonInteractiveAppService unless an application
 * service is already registered. Unattended requests stop right after the URL check, and a Linux
 * startup CLI request with the NonInteractive option stops before registration. A missing URL or
 * missing credentials throw ParametricException; every other path returns false.
 */
using System.Runtime;
using System.Runtime.InteropServices;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Services;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using System.Linq;
using Horizon.Client.Events;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class NonInteractiveHandler : IParametricHandler
    {
        private readonly IContainerExtension container;
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;

        public NonInteractiveHandler(IContainerExtension container, IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
        {
            this.container = container;
            this.groupPolicies = groupPolicies;
            logger = loggerFactory.GetLogger<NonInteractiveHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            // Either the explicit option or the policy turns this handler on; with neither,
            // nothing is checked.
            if ((options == null || options.NonInteractive != true) && groupPolicies.NonInteractiveEnabled != true)
            {
                return false;
            }

            // The enforced policy URL is tried first, and if it is missing or yields no Uri the
            // option URL is used instead.
            var serverUri = groupPolicies.EnforcedServerURL?.BuildHttpsUri() ?? options.ServerURL?.BuildHttpsUri();
            if (serverUri == null)
            {
                throw new ParametricException(ExitCode.InvalidServerURL, "Could not start client in nonInteractive mode without valid server URL specified.");
            }

            // Unattended requests skip the credential check and the service registration here.
            if (options != null && options.Unattended == true)
            {
                return false;
            }

            var loginAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? options?.LoginAsCurrentUser ?? false;
            var isSamlLogin = options?.SamlArtifact != null;
            var isSmartcardLogin = options?.SmartCardPIN != null;
            var unauthenticatedAccess = groupPolicies.UnauthenticatedAccessEnabled ?? options.UnauthenticatedAccessEnabled ?? false;

            // UserName may not have domain as the client may retrieve from SAM.
            var userName = groupPolicies.UserName ?? options.UserName;

            // A name in one of the accepted forms counts only with a domain from policy, options
            // or the name itself; a plain account name with no DomainName fails this test.
            var isInteractiveLogin = (userName.IsSAMAccountName() || userName.IsUserPrincipalName() || userName.IsValidUsername())
                                     && (!string.IsNullOrEmpty(groupPolicies.DomainName ?? options?.DomainName) || userName.ContainsDomain());

            // Should have at least one logon credential
            if (!loginAsCurrentUser && !isSamlLogin && !isSmartcardLogin && !unauthenticatedAccess && !isInteractiveLogin)
            {
                throw new ParametricException(ExitCode.InvalidArguments, "Could not start client in nonInteractive mode without logon details specified.");
            }

            logger.For().Debug("Request connection to {serverURL} in nonInteractive mode.", serverUri);

            // Only a request whose option, not the policy alone, enables NonInteractive skips
            // registration; a policy-only request on Linux still registers the service.
            if (ShouldKeepLinuxCliLaunchInteractive(request, options))
            {
                logger.For().Info("Keep Linux CLI nonInteractive launch in normal application service to match native client behavior.");
                return false;
            }

            if (!container.IsRegistered<IApplicationService>())
            {
                // Create specialized app service for nonInteractive mode.
                container.RegisterSingleton<IApplicationService, NonInteractiveAppService>();
                // Logged only when this handler's registration took place; an earlier registration
                // is kept.
                logger.For().Info("The application is in nonInteractive mode.");
            }

            return false;
        }

        private static bool ShouldKeepLinuxCliLaunchInteractive(ParametricRequest request, ParametricOption options)
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Linux)
                   && request.IsStartup
                   && request.ParametricType == ParametricType.CLI
                   && options?.NonInteractive == true;
        }
    }
}
