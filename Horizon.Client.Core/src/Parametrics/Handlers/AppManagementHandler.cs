/*
 * Validates an InstallShortcutsThenQuit request and, when it passes, registers AppMgtAppService as
 * the container's IApplicationService singleton. A server URL that is missing, or that
 * BuildHttpsUri cannot build, throws ParametricException with InvalidServerURL. Missing logon
 * details throw InvalidArguments. Group policy values take precedence over command-line values
 * when deciding the logon details.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;
using Horizon.Client.Services;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Prism.Ioc;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// Handles --installShortcutsThenQuit parameter operation.
/// </summary>
internal class AppManagementHandler(
    IContainerExtension container,
    IGroupPolicies groupPolicies,
    ILoggerFactory loggerFactory) : IParametricHandler
{
    /// <inheritdoc/>
    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        if (options.InstallShortcutsThenQuit != true)
            return false;

        var logger = loggerFactory.GetLogger<AppManagementHandler>();

        if (string.IsNullOrEmpty(options.ServerURL))
        {
            throw new ParametricException(
                ExitCode.InvalidServerURL,
                "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.");
        }

        // A present URL that BuildHttpsUri cannot turn into a Uri is logged before throwing. The
        // empty case above throws without logging.
        if (options.ServerURL.BuildHttpsUri() == null)
        {
            var message = "Could not perform InstallShortcutsThenQuit operation without valid server URL specified.";
            logger.For().Error(message);
            throw new ParametricException(ExitCode.InvalidServerURL, message);
        }

        // Policy wins even when it is false: policy false with option true yields false, and both
        // null yields false.
        var logInAsCurrentUser = groupPolicies.LogInAsCurrentUser ?? options.LoginAsCurrentUser ?? false;
        var credentials = options.SamlArtifact != null;
        var smartCardLogin = options.SmartCardPIN != null;
        var userName = groupPolicies.UserName ?? options.UserName;
        // The domain requirement is met by either domain name setting, or by a user name that
        // itself passes the UPN or SAM account-name check.
        var containsDomain = !string.IsNullOrEmpty(groupPolicies.DomainName)
                                || !string.IsNullOrEmpty(options.DomainName)
                                || userName.IsUserPrincipalName()
                                || userName.IsSAMAccountName();
        // Throws only when every logon route is absent. For example, the user name is set without
        // any domain, and there is no policy, SAML artifact or PIN.
        if (!logInAsCurrentUser &&
            !credentials &&
            !smartCardLogin &&
            (string.IsNullOrEmpty(userName) || !containsDomain))
        {
            throw new ParametricException(
                ExitCode.InvalidArguments,
                "Could not perform InstallShortcutsThenQuit operation without logon details specified.");
        }

        container.RegisterSingleton<IApplicationService, AppMgtAppService>();
        logger.For().Info("The application is in app management mode.");
        // Returns false after a successful registration, just as it does when the option is off.
        return false;
    }
}
