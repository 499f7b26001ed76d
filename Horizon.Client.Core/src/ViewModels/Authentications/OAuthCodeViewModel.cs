/*
 * Navigation target that starts an OAuth sign-in for a server passed through navigation
 * parameters, or resumes an existing session. On arrival it reads "Server" and "Authentication".
 * If continuing is allowed and a refresh token exists, it publishes the show and connecting events
 * and resumes authentication. Otherwise it calls the authentication endpoint with a prompt, a
 * domain, the one-time value and the code challenge. Navigating away drops both references.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK.Extensions;
using Prism.Events;
using Prism.Regions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Authentications;

public class OAuthCodeViewModel : ViewModelBase, INavigationAware
{
    private readonly IEventAggregator eventAggregator;
    private readonly IAuthenticationEndpointService authenticationEndpointService;
    private readonly IGroupPolicies groupPolicies;
    private IServer? server;
    private IHorizonAuthentication? authentication;
    private readonly ILogger logger;

    /// <summary>
    /// ForcePrivateMode is compared with true, so null counts as not forced. A WS1Access server
    /// never continues.
    /// </summary>
    public bool CanContinue =>
        groupPolicies.ForcePrivateMode != true &&
        !string.IsNullOrEmpty(server?.SignedInUPN) &&
        !CanAutoLogin;

    private bool CanAutoLogin => server?.IsWS1Access ?? false;

    private void Login()
    {
        if (server == null || authentication == null) { return; }

        string? prompt = null;

        // Forced private mode without auto-login gives "login", a continuable session gives
        // "select_account", and any other case leaves the prompt null.
        if (groupPolicies.ForcePrivateMode == true && !CanAutoLogin)
            prompt = "login";
        else if (CanContinue)
            prompt = "select_account";

        // Only null falls through ??, so an empty policy domain is kept here and then replaced by
        // the server's last domain below. A non-blank policy or parametric domain sets
        // isDomainInputTextMode to true.
        string? authenticationDomain = groupPolicies?.DomainName ?? server.ParametricPreference?.DomainName;
        bool isDomainInputTextMode = false;

        if (string.IsNullOrWhiteSpace(authenticationDomain))
            authenticationDomain = server.ServerPreference.LastDomain;
        else
            isDomainInputTextMode = true;

        authenticationEndpointService.Authenticate(server, authenticationDomain!, prompt, null, isDomainInputTextMode, server.ParametricPreference?.Ota?.ToPlainString(), authentication?.CodeChallenge, authentication?.CodeChallengeMethod);

        // Clears the sensitive preference data after it has been passed, so the one-time value is
        // used in this single call only.
        if (server?.ParametricPreference?.Ota?.Length > 0)
        {
            server?.ParametricPreference?.ClearSensitiveInfo();
            logger.For().Debug("Ota value is cleared after invoking authentication end point.");
        }
    }

    private void Continue()
    {
        if (server == null) { return; }

        // The client is shown and the connecting server is announced before authentication
        // resumes.
        eventAggregator.GetEvent<ClientShowEvent>().Publish();
        eventAggregator.GetEvent<ServerConnectingEvent>().Publish(server);
        server.ContinueAuthentication();
    }

    public OAuthCodeViewModel(IEventAggregator eventAggregator, IAuthenticationEndpointService authenticationEndpointService, IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
    {
        this.eventAggregator = eventAggregator;
        this.authenticationEndpointService = authenticationEndpointService;
        this.groupPolicies = groupPolicies;
        this.logger = loggerFactory.GetLogger<OAuthCodeViewModel>();
    }

    #region INavigationAware

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        this.server = null;
        this.authentication = null;
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // The null-forgiving operators only silence warnings; Login still returns early if either
        // value is null.
        this.server = navigationContext.Parameters.GetValue<IServer>("Server")!;
        this.authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication")!;

        if (CanContinue && server?.ParametricPreference?.RefreshToken != null)
        {
            Continue();
        }
        else
        {
            Login();
        }
    }

    #endregion
}
