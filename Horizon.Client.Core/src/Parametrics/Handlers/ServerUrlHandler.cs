/*
 * Makes the group policy's enforced server URL win over a link or command-line server URL. When
 * the policy URL builds into an HTTPS URI, a given option URL with a different host or port aborts
 * with a conflict exception. Otherwise the option URL is replaced by the policy string.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Horizon.Client.Models;
using Horizon.Client.Models.Requests;
using Horizon.Client.Parametrics.Options;
using Microsoft.Extensions.Logging;
using System;
using Horizon.Client.Assets;
using Horizon.Client.Events;
using Horizon.Client.SDK;

namespace Horizon.Client.Parametrics.Handlers
{
    internal class ServerUrlHandler : IParametricHandler
    {
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly ILogger logger;

        public ServerUrlHandler(IGroupPolicies groupPolicies, IPreference preference, ILoggerFactory loggerFactory)
        {
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            logger = loggerFactory.GetLogger<ServerUrlHandler>();
        }

        // Workaround to enforce server URL by group policy if possible.
        public bool Handle(ParametricRequest request, ParametricOption options)
        {
            var launchServerUri = options.ServerURL?.BuildHttpsUri();
            var policyServerUri = groupPolicies.EnforcedServerURL?.BuildHttpsUri();
            // A missing policy URL, or one that fails to build, leaves the options untouched.
            if (policyServerUri != null)
            {
                // Check if URI is required to a different server from the group policy
                if (!string.IsNullOrEmpty(options.ServerURL) && Uri.Compare(policyServerUri, launchServerUri, UriComponents.Host | UriComponents.Port, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    // Only host and port are compared, ignoring case, so a different path still
                    // passes. An option URL that fails to build leaves a null URI, which never
                    // compares equal, so it also throws.
                    throw new ParametricException(request.ParametricType == ParametricType.URI ? ExitCode.URIGPOConflict : ExitCode.CLIGPOConflict,
                                                  $"Abort connection to server '{options.ServerURL}' due to conflicts of group policy setting '{groupPolicies.EnforcedServerURL}'.",
                                                  string.Format(Resources.ServerRestricted_Format, policyServerUri, launchServerUri));
                }

                logger.For().Debug("Forced to connect to server '{ServerURL}' by group policy setting.", groupPolicies.EnforcedServerURL);
                // The raw policy string is stored here, not the built URI.
                options.ServerURL = groupPolicies.EnforcedServerURL;
            }

            // Returns false in every case that does not throw.
            return false;
        }
    }
}
