/*
 * Prepares the options for kiosk mode when Unattended is explicitly true, and otherwise does
 * nothing. It requires a server URL and rejects a group policy that pins a desktop or a
 * non-fullscreen layout, throwing ParametricException with an exit code when a check fails. It
 * then fills in or validates the user name, normalizes the password, drops desktop and app names,
 * forces fullscreen, defaults USB settings and hides the menu bar. Finally it registers
 * KioskAppService as the application service when none is registered yet, and returns false on
 * every path that does not throw.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Services;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using System;
using Horizon.Client.Assets;
using Horizon.Client.Events;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class KioskHandler : IParametricHandler
    {
        private readonly IContainerExtension container;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;

        public KioskHandler(IContainerExtension container, IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
        {
            this.container = container;
            this.groupPolicies = groupPolicies;
            logger = loggerFactory.GetLogger<KioskHandler>();
        }

        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            if (options.Unattended != true)
            {
                return false;
            }

            // A non-empty enforced policy URL is used on its own, so an unusable policy URL fails
            // even when options.ServerURL is valid; the pattern also catches a null result from
            // BuildHttpsUri.
            if ((!string.IsNullOrEmpty(groupPolicies.EnforcedServerURL) 
                                ? groupPolicies.EnforcedServerURL
                                : options.ServerURL)?.BuildHttpsUri() is not { } serverUri)
            {
                throw new ParametricException(ExitCode.InvalidServerURL, "Could not start client in Kiosk mode without valid server URL specified.");
            }

            // A null or Fullscreen policy layout is accepted; any other layout, or any policy
            // desktop name, throws. URI requests get URIGPOConflict, every other request type
            // CLIGPOConflict.
            if (!string.IsNullOrEmpty(groupPolicies.DesktopName) || groupPolicies.DesktopLayout is not (null or HorizonDesktopLayout.Fullscreen))
            {
                throw new ParametricException(request.ParametricType == ParametricType.URI ? ExitCode.URIGPOConflict : ExitCode.CLIGPOConflict, "The desktop or desktopLayout configured in group policy conflicts with Kiosk mode.");
            }

            // The policy user name wins over the option; a generated name is written to options,
            // while a policy or option name is validated but not copied anywhere.
            var userName = groupPolicies.UserName ?? options.UserName;
            if (string.IsNullOrEmpty(userName))
            {
                // Generate a unique kiosk user name based on the device's MAC address.
                options.UserName = HorizonPlatform.MacAddress.ToKioskUserAccount();
            }
            else
            {
                if (!userName.IsValidKioskUsername())
                {
                    throw new ParametricException(ExitCode.InvalidArguments, "Could not start client in Kiosk mode with invalid username.");
                }
            }

            // Blank or null passwords become an empty string and others are trimmed, so "  pw "
            // becomes "pw".
            if (string.IsNullOrWhiteSpace(options.Password))
            {
                options.Password = string.Empty;
            }
            else
            {
                options.Password = options.Password.Trim();
            }

            // Both names are cleared as soon as the first non-null of them is non-empty.
            if (!string.IsNullOrEmpty(options.DesktopName ?? options.AppName))
            {
                options.DesktopName = null;
                options.AppName = null;
            }

            // In Kiosk mode, always connect to the station in full screen and can't be changed.
            options.DesktopLayout = HorizonDesktopLayout.Fullscreen.ToString();

            // USB defaults apply only when the policy is unset, and ??= keeps an explicit option
            // value, so a given false stays false.
            if (groupPolicies.AutoConnectUsbOnStartup is null && options != null)
            {
                options.ConnectUsbOnStartup ??= true;
            }

            if (groupPolicies.AutoConnectUsbOnInsert is null && options != null)
            {
                options.ConnectUsbOnInsert ??= true;
            }

            // Hide the titlebar menu by default for kiosk mode as it can't be used and has no value for the users.
            options.NoMenubar = true;

            // Create specialized app service for Kiosk mode.
            if (!container.IsRegistered<IApplicationService>())
            {
                // A service registered earlier is left in place, so the first registration of
                // IApplicationService wins.
                container.RegisterSingleton<IApplicationService, KioskAppService>();
                logger.For().Info("The application is in Kiosk mode.");
            }

            return false;
        }
    }
}
