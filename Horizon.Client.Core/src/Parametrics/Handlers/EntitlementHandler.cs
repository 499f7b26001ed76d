/*
 * Turns a URI or command-line request into an entitlement action and routes it, either inside a
 * connect request for a named server or straight to the server service. Handle wraps
 * HandleInternal so the options' sensitive data is cleared however processing ends. HandleInternal
 * logs unsupported protocol choices, applies the unauthenticated-access option and validates the
 * server URL through BuildServerUri. CreateEntitlementAction then edits the options under group
 * policy and picks the request type from options.Action. The options object is changed in place,
 * so values cleared there are what every later ParametricPreference is built from.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Models.Requests;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.SDK.Extensions;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime;
using System.Runtime.InteropServices;
using Horizon.Client.Assets;
using Horizon.Client.Events;
using Horizon.Client.Services;
using Prism.Events;
using Horizon.Client.SDK;
using Avalonia;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class EntitlementHandler : IParametricHandler
    {
        private readonly IServerService serverService;
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public EntitlementHandler(IGroupPolicies policies, IPreference preference, ILoggerFactory loggerFactory, IServerService serverService, IEventAggregator eventAggregator)
        {
            this.groupPolicies = policies;
            this.preference = preference;
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;
            logger = loggerFactory.GetLogger<EntitlementHandler>();
        }

        /// <summary>
        /// The finally block runs whether HandleInternal returns or throws, so ClearSensitiveData
        /// is reached on every path, including the early returns.
        /// </summary>
        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            try
            {
                return HandleInternal(request, options);
            }
            finally
            {
                options.ClearSensitiveData();
            }
        }

        private bool HandleInternal(ParametricRequest request, ParametricOption options)
        {
            // Only a warning is logged for PCoIP; this method leaves DesktopProtocol and
            // AppProtocol unchanged.
            if (options.DesktopProtocol?.ParseProtocol().GetValueOrDefault() == HorizonProtocol.PCoIP)
            {
                logger.LogWarning("PCoIP protocol specified via {ParametricType} DesktopProtocol is not supported and will be discarded.", request.ParametricType);
            }
            if (options.AppProtocol?.ParseProtocol().GetValueOrDefault() == HorizonProtocol.PCoIP)
            {
                logger.LogWarning("PCoIP protocol specified via {ParametricType} AppProtocol is not supported and will be discarded.", request.ParametricType);
            }

            // When the option has no value, the server service keeps its existing
            // LaunchAnonymousLoginEnabled setting.
            if (options.UnauthenticatedAccessEnabled.HasValue)
            {
                // Update the UnauthenticatedAccessEnabled with option
                serverService.LaunchAnonymousLoginEnabled = options.UnauthenticatedAccessEnabled;
            }

            // An exit code means ServerURL was given but could not be turned into an HTTPS Uri;
            // the method then returns true before any action is created or any connection is
            // requested.
            var exitCode = BuildServerUri(options, out var serverUri);
            if (exitCode.HasValue)
            {
                return true;
            }

            // Null when no entitlement name resolves; a connect request below is still sent with a
            // null action if a server URL was given.
            var action = CreateEntitlementAction(request, options);
            if (action != null)
            {
                if (request.ParametricType == ParametricType.URI || request.ParametricType == ParametricType.CLI)
                {
                    // A startup launch request from URI or CLI puts the server service in
                    // background mode, except on Linux, where IsBackground is left unchanged.
                    if (request.IsStartup && action is EntitlementLaunchRequest && !RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
                    {
                        serverService.IsBackground = true;
                    }
                }

                if (action is EntitlementUnlockRequest)
                {
                    // Unlock needs a logged-in current server; this check runs before any connect,
                    // so an unlock is refused even when a server URL is supplied.
                    if (!(serverService.Current?.IsLoggedIn == true))
                    {
                        logger.LogError("Illegal operation to unlock entitlement while server is logged out.");
                        return false;
                    }
                }
                
                if (request.ParametricType == ParametricType.URI)
                {
                    // URI requests that carry an action ask for auth status first, before the
                    // connect or action request below.
                    serverService.RequestEntitlementAction(new GetAuthStatusRequest());
                }
            }

            // With a server URL the action travels inside the connect request; without one it goes
            // directly to the server service, and with neither nothing is requested.
            if (serverUri != null)
            {
                var server = serverService.CreateServer(serverUri);
                serverService.RequestConnect(new ServerConnectRequest(server, serverService)
                {
                    EntitlementAction = action,
                    ParametricPreference = new ParametricPreference(request.ParametricType, options, preference.EnableFIPSMode.GetValueOrDefault())
                }, false);
              
            }
            else
            {
                if (action != null)
                {
                    serverService.RequestEntitlementAction(action);
                }
            }

            // Every path that gets here returns false, whether or not an action or connection was
            // requested.
            return false;
        }

        /// <summary>
        /// Resolves the entitlement name and builds the matching request, or returns null when no
        /// name is found; it also edits options in place along the way.
        /// </summary>
        private IEntitlementAction CreateEntitlementAction(ParametricRequest request, ParametricOption options)
        {
            // Only an explicit false disables collaboration; a null policy leaves the shadow and
            // collaboration options untouched.
            if (groupPolicies.EnableCollaboration == false)
            {
                if (!string.IsNullOrWhiteSpace(options.ShadowSessionName))
                {
                    logger.LogInformation("Collaboration is disabled; ignoring shadow session launch item.");
                    options.ShadowSessionName = null;
                }

                if (options.IsCollabSession == true)
                {
                    logger.LogInformation("Collaboration is disabled; ignoring collaboration session from URI.");
                    options.IsCollabSession = false;
                }
            }

            // A policy desktop name wins over any option. Otherwise a non-blank shadow session
            // name wins, then DesktopName, then AppName; an empty DesktopName is not null, so it
            // hides AppName and the blank check below returns null.
            var entitlement = groupPolicies.DesktopName;
            if (string.IsNullOrEmpty(entitlement))
            {
                entitlement = string.IsNullOrWhiteSpace(options.ShadowSessionName) ? options.DesktopName ?? options.AppName : options.ShadowSessionName;
            }
            else // Desktop is specified by GPO
            {
                // A policy-chosen desktop drops the shadow and collaboration settings even when
                // collaboration is enabled.
                options.ShadowSessionName = null;
                if (options.IsCollabSession == true)
                {
                    options.IsCollabSession = false;
                }
            }

            if (string.IsNullOrWhiteSpace(entitlement))
            {
                // Returning here skips the file path filter and leaves Action unread.
                return null;
            }

            // Filter the fullFilePaths
            if (options.FilePaths != null && ((groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) || groupPolicies.DisableFileRedirection == true))
            {
                // Drive redirection uses the policy value when set, else the preference; either
                // that or an explicit DisableFileRedirection policy empties the list in place.
                options.FilePaths.Clear();
                logger.For().Warn("File Redirection is disabled, due to setting or due to Sharing is disabled, ignore filePath in URI");
            }

            // Only browse, reset, restart, logoff and unlock select a specific request; any other
            // Action value falls through to the launch request at the end.
            if (options.Action.CompareNoCase("browse") == 0)
            {
                return new EntitlementBrowseRequest(serverService, eventAggregator) { Entitlement = entitlement };
            }
            else if (options.Action.CompareNoCase("reset") == 0)
            {
                return new EntitlementResetRequest(eventAggregator, logger) { Entitlement = entitlement };
            }
            else if (options.Action.CompareNoCase("restart") == 0)
            {
                return new EntitlementRestartRequest(eventAggregator, logger) { Entitlement = entitlement };
            }
            else if (options.Action.CompareNoCase("logoff") == 0)
            {
                return new EntitlementLogOffRequest(eventAggregator) { Entitlement = entitlement };
            }
            else if (options.Action.CompareNoCase("unlock") == 0)
            {
                // HorizonId is cleared before the preference is built from options, so the unlock
                // request's preference carries no HorizonId.
                options.HorizonId = null;
                return new EntitlementUnlockRequest() { Entitlement = entitlement, ParametricPreference = new ParametricPreference(request.ParametricType, options, preference.EnableFIPSMode.GetValueOrDefault()) };
            }
            else
            {
                logger.For().Debug("Create Launch request for {Entitlement}", entitlement);
                // CanHandleMultiVMs is true unless group policy disables the
                // CmdLineHandlingMultiVMS feature.
                return new EntitlementLaunchRequest(serverService)
                {
                    Entitlement = entitlement,
                    ParametricPreference = new ParametricPreference(request.ParametricType, options, preference.EnableFIPSMode.GetValueOrDefault()),
                    CanHandleMultiVMs = !groupPolicies.IsFeatureDisabled(Features.CmdLineHandlingMultiVMS)
                };
            }
        }

        /// <summary>
        /// Build the ServerUri based on the config from options.
        /// </summary>
        /// <param name="options">options from the command line.</param>
        /// <param name="serverUri"></param>
        /// <returns>An exit code if there is error otherwise null.</returns>
        protected ExitCode? BuildServerUri(ParametricOption options, out Uri serverUri)
        {
            // A null ServerURL gives a null Uri and a null exit code, so the caller goes on
            // without connecting to a new server; a non-empty value that BuildHttpsUri rejects is
            // written to the console and the log and yields InvalidServerURL.
            serverUri = options.ServerURL?.BuildHttpsUri();
            if (serverUri == null && !string.IsNullOrEmpty(options.ServerURL))
            {
                System.Console.WriteLine("Invalid ServerURL: " + options.ServerURL);
                logger.For().Debug("Invalid ServerURL: {ServerURL}", options.ServerURL);
                return ExitCode.InvalidServerURL;
            }

            return null;
        }
    }
}
