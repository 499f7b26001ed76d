/*
 * Prepares the options for unattended kiosk mode and does nothing when Unattended is not set. The
 * server URL comes from the enforced policy when present and from the options otherwise, and must
 * build into an HTTPS URI. Group policy desktop settings that clash with kiosk mode are rejected.
 * A username must be valid, and one is derived from the client MAC address when none is given. The
 * options are then rewritten: the entitlement is dropped, the layout is forced to fullscreen, and
 * USB auto-connect is turned on where neither policy nor options decide it.
 */
using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class KioskHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IClientService clientService;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;

        public KioskHandler(IClientService clientService, IGroupPolicies groupPolicies, ILogger logger)
        {
            this.clientService = clientService;
            this.groupPolicies = groupPolicies;
            this.logger = logger;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.Unattended != true)
            {
                return null;
            }

            var serverURL = string.IsNullOrEmpty(groupPolicies.EnforcedServerURL)
                ? options?.ServerURL
                : groupPolicies.EnforcedServerURL;

            // The chosen URL is only validated here; options.ServerURL is left as it was.
            if (serverURL.BuildHttpsUri() == null)
            {
                OutputError(logger, "Could not start client in Kiosk mode without valid server URL specified.");
                return ExitCode.ErrorInParameter;
            }

            // `&&` binds tighter than `||`, so any policy desktop name conflicts, while a policy
            // layout conflicts only when it is set to something other than Fullscreen.
            if (!string.IsNullOrEmpty(groupPolicies.DesktopName) || groupPolicies.DesktopLayout != null 
                && groupPolicies.DesktopLayout != DesktopLayout.Fullscreen)
            {
                OutputError(logger, "The desktop or desktopLayout configured in group policy conflicts with Kiosk mode.");
                return options.ParametricType == ParametricType.Connect
                        ? ExitCode.ErrorIncomplete
                        : ExitCode.ErrorInvalidConfiguration;
            }

            var username = groupPolicies.UserName ?? options?.UserName;
            if (string.IsNullOrEmpty(username))
            {
                // Writes the generated account into the options only when both policy and options
                // lack a username.
                options.UserName = clientService.MacAddress.ToKioskUserAccount();
            }
            else if (!username.IsValidKioskUsername())
            {
                OutputError(logger, "Could not start client in Kiosk mode with invalid username.");
                return ExitCode.InvalidAuthenticationCredentials;
            }

            if (!string.IsNullOrEmpty(options.Entitlement))
            {
                OutputWarning(logger, "The specified " + options.Entitlement + " is ignored in Kiosk mode.");
                options.Entitlement = null;
            }

            options.DesktopLayout = DesktopLayout.Fullscreen;
            if (groupPolicies.AutoConnectUsbOnStartup == null && options != null)
            {
                // `??=` keeps an explicit option value, so true is filled in only while the option
                // is still null.
                options.AutoConnectUsbOnStartup ??= true;
            }

            if (groupPolicies.AutoConnectUsbOnInsert == null && options != null)
            {
                options.AutoConnectUsbOnInsert ??= true;
            }

            logger.For().Debug("Request to connecting to {serverURL}", serverURL);
            return null;
        }
    }
}
