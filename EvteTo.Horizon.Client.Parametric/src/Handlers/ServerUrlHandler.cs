/*
 * Applies the group policy's enforced server URL to the options. When the policy sets one,
 * requesting a different server in the options aborts with a localized error stored in
 * options.Error. Otherwise the options' URL is replaced by the enforced one, so later handlers see
 * only that server. Without an enforced URL the options pass through untouched.
 */
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class ServerUrlHandler : ParametricHandler<ParametricPreference>
    {
        private readonly IGroupPolicies groupPolicies;
        private readonly IPreference preference;
        private readonly ILogger logger;
        private readonly IStringLocalizer localizer;

        public ServerUrlHandler(IApplication app, IStringLocalizer localizer)
        {
            groupPolicies = app.Policies;
            preference = app.Preference;

            this.logger = app.GetLogger<ServerUrlHandler>();
            this.localizer = localizer;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            var serverUri = options.ServerURL?.BuildHttpsUri();
            var configuredServerUri = groupPolicies.EnforcedServerURL.BuildHttpsUri();
            if (configuredServerUri != null)
            {
                if (String.IsNullOrEmpty(options.ServerURL) == false 
                    && Uri.Compare(configuredServerUri, serverUri, UriComponents.Host | UriComponents.Port, UriFormat.SafeUnescaped, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    logger.For().Error("Abort connection to server '{ServerURL}' due to conflicts of group policy setting '{ServerURLPolicy}'.", options.ServerURL, groupPolicies.EnforcedServerURL);
                    options.Error = localizer["ServerRestricted.Format", configuredServerUri, serverUri];
                    // A connect request reports ErrorIncomplete, any other request type
                    // ErrorInvalidConfiguration.
                    return options.ParametricType == ParametricType.Connect
                                ? ExitCode.ErrorIncomplete
                                : ExitCode.ErrorInvalidConfiguration;
                }

                logger.For().Debug("Forced to connect to server '{ServerURL}' by group policy setting.", groupPolicies.EnforcedServerURL);
                // The raw policy string is stored, not the URI built from it.
                options.ServerURL = groupPolicies.EnforcedServerURL;
            }

            return null;
        }
    }
}
