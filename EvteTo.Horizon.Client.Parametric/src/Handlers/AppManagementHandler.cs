/*
 * Validates the options for the install-shortcuts-then-quit mode, and returns null at once when
 * that flag is not set. Otherwise it requires a server URL that BuildHttpsUri can turn into a URI,
 * plus some way to log on. Each failure is logged, written to the console and mapped to an exit
 * code. Success logs the server URL at debug level and returns null, meaning no exit code.
 */
using Microsoft.Extensions.Logging;
using System;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class AppManagementHandler : ParametricHandler<ParametricPreference>
    {
        private readonly ILogger logger;
        private IGroupPolicies groupPolicies;

        public AppManagementHandler(ILogger logger, IGroupPolicies groupPolicies)
        {
            this.logger = logger;
            this.groupPolicies = groupPolicies;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            if (options?.InstallShortcutsThenQuit != true)
            {
                return null;
            }

            if (String.IsNullOrEmpty(options.ServerURL))
            {
                var message = "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.";
                logger.For().Error(message);
                Console.WriteLine(message);
                return ExitCode.ErrorInParameter;
            }

            if (options.ServerURL.BuildHttpsUri() == null)
            {
                var message = "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.";
                Console.WriteLine(message);
                logger.For().Error(message);
                return ExitCode.ErrorInParameter;
            }

            // `==` binds tighter than `??`, so a group policy value wins whenever it is set:
            // policy false with option true gives false. Only an unset policy falls back to the
            // option.
            var actualLoginAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? options?.LoginAsCurrentUser == true;
            var isSAMLart = options.SAMLart != null;
            var isSmartCardPIN = options.SmartCardPIN != null;
            var username = groupPolicies.UserName ?? options?.UserName;
            // A username is usable when a domain comes from policy or options, or when the name
            // itself has one of the two recognised formats.
            var isUserNameAllowed = !string.IsNullOrEmpty(groupPolicies.DomainName)
                                    || !string.IsNullOrEmpty(options?.DomainName)
                                    || username.IsUserPrincipalName()
                                    || username.IsSAMAccountName();
            // Current-user logon, a SAML artifact or a smart card PIN each stand in for a
            // username, so the username check runs only when none of them is present.
            if(actualLoginAsCurrentUser == false
                && isSAMLart == false
                && isSmartCardPIN == false)
            {
                if (String.IsNullOrEmpty(username) || isUserNameAllowed == false)
                {
                    var message = "Could not perform InstallShortcutsThenQuit operation without logon details specified.";
                    logger.For().Error(message);
                    Console.WriteLine(message);
                    return ExitCode.InvalidAuthenticationCredentials;
                }
            }

            logger.For().Debug("Request connect '{ServerURL}'", options.ServerURL);
            return null;
        }
    }
}
