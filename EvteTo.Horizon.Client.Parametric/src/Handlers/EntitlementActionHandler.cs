/*
 * Turns a parsed request into work for the server service. It validates the optional server URL
 * and builds at most one entitlement action from the requested desktop and action name. It then
 * either asks the service to connect to the resolved server carrying that action or, with no URL,
 * hands the action to the service directly. CreateEntitlementAction edits the options it receives,
 * so its changes reach the requests that keep a reference to those options and the copy passed
 * with a connect request.
 */
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Parametric.Requests;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class EntitlementActionHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IServerService serverService;
        private readonly IGroupPolicies groupPolicies;
        private readonly IEventAggregator eventAggregator;
        private readonly ILogger logger;

        public EntitlementActionHandler(IApplication app, IServerService serverService, IEventAggregator eventAggregator)
        {
            groupPolicies = app.Policies;
            this.serverService = serverService;
            this.eventAggregator = eventAggregator;

            this.logger = app.GetLogger<EntitlementActionHandler>();
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            Uri serverUri = null;
            // Runs first so a malformed URL stops with ErrorInParameter before any action is built
            // or any option is changed.
            var error = BuildServerUri(options, out serverUri);
            if (error != null)
            {
                return error;
            }

            IEntitlementAction request = CreateEntitlementAction(options);
            if (request != null)
            {
                // A launch that comes from startup marks the service as background before any
                // request is sent.
                if (options.IsStartup && request is EntitlementLaunchRequest)
                {
                    serverService.IsBackground = true;
                }

                // Unlocking is rejected when there is no current server or it is not logged in,
                // even when a server URL was given; the check looks at the current server, not the
                // one the URL resolves to.
                if (request is EntitlementUnlockRequest && serverService.Current?.IsLoggedIn != true)
                {
                    logger.LogError("Illegal operation to unlock entitlement while server is logged out.");
                    return ExitCode.NoConnectedServer;
                }

                if (options.ParametricType == ParametricType.Connect)
                {
                    serverService.RequestEntitlementAction(new GetAuthStatusRequest());
                }
            }

            // The copy of the options is taken after CreateEntitlementAction ran, so it already
            // holds the cleared file paths and, for unlock, the cleared HorizonId.
            if (serverUri != null)
            {
                var server = serverService.Resolve(serverUri);
                serverService.RequestConnect(new ServerConnectRequest(server, serverService)
                {
                    EntitlementAction = request,
                    ParametricPreference = options.Copy()
                });
            }
            else if (request != null)
            {
                serverService.RequestEntitlementAction(request);
            }
            return null;
        }

        /// <summary>
        /// The policy desktop name wins whenever it is non-empty; null comes back when neither it
        /// nor the requested entitlement gives a non-blank name. Action names are tried with
        /// CompareNoCase in the order browse, reset, restart, logoff, unlock, and anything else
        /// becomes a launch request.
        /// </summary>
        private IEntitlementAction CreateEntitlementAction(ParametricPreference options)
        {
            var desktopName = groupPolicies.DesktopName;
            if (String.IsNullOrEmpty(desktopName))
            {
                desktopName = options.Entitlement;
            }

            if (string.IsNullOrWhiteSpace(desktopName))
            {
                return null;
            }

            if(options.FilePaths != null)
            {
                if (groupPolicies.DisableSharing.GetValueOrDefault()
                    || groupPolicies.DisableFileRedirection.GetValueOrDefault())
                {
                    // Clears the list in place on the shared options object rather than replacing
                    // it, so every holder of these options sees it empty.
                    options.FilePaths.Clear();
                    logger.For().Warn("File Redirection is disabled, due to setting or due to Sharing is disabled, ignore filePath in URI");
                }
            }

            if (options.Action.CompareNoCase("browse") == 0)
            {
                return new EntitlementBrowseRequest(serverService, eventAggregator)
                {
                    Entitlement = desktopName
                };
            }
            
            if (options.Action.CompareNoCase("reset") == 0)
            {
                return new EntitlementResetRequest(eventAggregator, logger)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("restart") == 0)
            {
                return new EntitlementRestartRequest(eventAggregator)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("logoff") == 0)
            {
                return new EntitlementLogOffRequest(eventAggregator)
                {
                    Entitlement = desktopName
                };
            }

            if (options.Action.CompareNoCase("unlock") == 0)
            {
                // HorizonId is cleared on the same options object the unlock request keeps.
                options.HorizonId = null;
                return new EntitlementUnlockRequest
                {
                    Entitlement = desktopName,
                    ParametricPreference = options
                };
            }

            logger.For().Debug("Create Launch request for {Entitlement}", desktopName);
            // Multi-VM handling is allowed unless the MultiMonitor feature is disabled by policy.
            return new EntitlementLaunchRequest(serverService)
            {
                Entitlement = desktopName,
                ParametricPreference = options,
                CanHandleMultiVMs = !groupPolicies.IsFeatureDisabled(Features.MultiMonitor)
            };
        }

        /// <summary>
        /// A null or empty ServerURL is not an error and leaves serverUri null. Only a non-empty
        /// value that BuildHttpsUri rejects returns ErrorInParameter, with the raw value printed to
        /// the console and logged at debug level.
        /// </summary>
        protected ExitCode? BuildServerUri(ParametricPreference options, out Uri serverUri)
        {
            serverUri = options.ServerURL?.BuildHttpsUri();
            if (serverUri == null && string.IsNullOrEmpty(options.ServerURL) == false)
            {
                var message = "Invalid ServerURL: " + options.ServerURL;
                Console.WriteLine(message);
                logger.For().Debug("Invalid ServerURL: {ServerURL}", options.ServerURL);
                return ExitCode.ErrorInParameter;
            }
            return null;
        }
    }
}
