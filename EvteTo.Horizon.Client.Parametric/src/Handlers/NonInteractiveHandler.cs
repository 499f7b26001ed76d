/*
 * Validates nonInteractive mode, entered when either the option or the group policy enables it. It
 * needs an HTTPS server URL and at least one usable way to authenticate. Without either, it logs,
 * reports and returns an exit code; otherwise it returns null.
 */
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class NonInteractiveHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ILogger logger;
        private IGroupPolicies groupPolicies;

        public NonInteractiveHandler(ILogger logger, IGroupPolicies groupPolicies)
        {
            this.logger = logger;
            this.groupPolicies = groupPolicies;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.NonInteractive != true && groupPolicies.NonInteractiveEnabled != true)
            {
                return null;
            }

            Uri serverURL = null;
            // The enforced policy URL comes first; the option URL is consulted only when the
            // policy gives none that builds.
            serverURL = groupPolicies.EnforcedServerURL.BuildHttpsUri();
            if (serverURL == null)
            {
                serverURL = options.ServerURL?.BuildHttpsUri();
            }

            if (serverURL == null)
            {
                OutputError(logger, "Could not start client in nonInteractive mode without valid server URL specified.");
                return ExitCode.ErrorInParameter;
            }

            // Policy values take precedence through `??`: policy LogInAsCurrentUser false with
            // option true gives false.
            var actualLoginAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? options?.LoginAsCurrentUser == true;
            var isSAMLart = options?.SAMLart != null;
            var isSmartCardPIN = options?.SmartCardPIN != null;
            // Unauthenticated access counts only when it is enabled and an account name is
            // present, each taken from policy before options.
            var unauthenticatedAccess = (groupPolicies.UnauthenticatedAccessEnabled ?? options?.UnauthenticatedAccessEnabled == true) 
                    && !String.IsNullOrEmpty(groupPolicies.UnauthenticatedAccessAccount ?? options?.UnauthenticatedAccessAccount);

            var username = groupPolicies.UserName ?? options?.UserName;
            // A username qualifies only if its format is recognised and a domain is known, either
            // given separately or within the name.
            var isUserNameAllowed = (username.IsSAMAccountName()
                                   || username.IsUserPrincipalName()
                                   || username.IsValidUsername()) 
                                && (!String.IsNullOrEmpty(groupPolicies.DomainName ?? options?.DomainName)
                                   || username.ContainsDomain());

            // Any single method is enough; the error is raised only when all five are missing.
            if (actualLoginAsCurrentUser == false
                && isSAMLart == false
                && isSmartCardPIN == false
                && unauthenticatedAccess == false
                && isUserNameAllowed == false)
            {
                OutputError(logger, "Could not start client in nonInteractive mode without logon details specified.");
                return ExitCode.InvalidAuthenticationCredentials;
            }

            logger.For().Debug("Request connection to {serverURL} in nonInteractive mode.", serverURL);
            return null;
        }
    }
}
