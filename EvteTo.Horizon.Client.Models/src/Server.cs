/*
 * Represents one broker server for the client. It wraps an IHorizonServer that is created lazily
 * through a factory, and it turns that object's SDK events into IServerService calls, Prism events
 * and saved per-server preferences. Connect must run first: it resolves each setting from group
 * policy, then ParametricPreference, then stored user preferences, pushes the results onto the SDK
 * object and asks it to connect. The Sessions list, the ServerConnection object and the
 * IServerPreference are shared state; the event handlers change them, and the launch and
 * disconnect paths read them. Disconnect resets that state and sets a flag that makes session-end
 * handling stop early until logout completes.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Models.Emitters;
using EvteTo.Horizon.Client.Models.Requests;
using EvteTo.Horizon.Client.Preferences;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.SdkExtensions;

namespace EvteTo.Horizon.Client.Models
{
    /// <summary>
    /// Most members that forward to the SDK go through the HorizonServer property, which creates
    /// the SDK object on first use. Disconnect, UnlockDesktop, InitiateSamlUnlock,
    /// RequestGetAuthStatus and GetInstallationFileInfo read the horizonServer field directly
    /// instead, so they never create one.
    /// </summary>
    public class Server : IServer
    {
        private readonly IAuthenticationScreenFactory authenticationScreenFactory;
        private readonly IEntitlementFactory entitlementFactory;
        private readonly IEventAggregator eventAggregator;
        private readonly IInstallationFileInfoFactory installationFileInfoFactory;
        private readonly IGroupPolicies groupPolicies;
        private readonly ILogger logger;
        private readonly IMonitorService monitorService;
        private readonly IPreference preference;
        private readonly IServerService serverService;
        private readonly ISessionFactory sessionFactory;
        private readonly IHorizonServerFactory horizonServerFactory;
        private readonly IApplicationResumptionMonitorFactory applicationResumptionMonitorFactory;
        private readonly IClientService clientService; // for Platform specific: shortcut operations and IME enablement
        /// <summary>
        /// Saved settings for this server. The constructor resolves it, and the handlers write it
        /// back through preference.SaveServer whenever they change the remembered user, domain,
        /// certificate, shortcut or file-redirection data.
        /// </summary>
        private IServerPreference serverPreference;
        /// <summary>
        /// Backing field for HorizonServer and null until first access. Connect replaces it when
        /// the old instance is disposable. Disconnect reads this field rather than the property, so
        /// disconnecting never creates an SDK object.
        /// </summary>
        private IHorizonServer horizonServer;
        /// <summary>
        /// Starts true. The setter disposes and nulls the scheduler when the value goes to false,
        /// and nothing in this class creates the scheduler again afterwards.
        /// </summary>
        private bool enforcedLaunchEnabled = true;
        /// <summary>
        /// Disconnect replaces this with a new instance, so the user name, domain, HorizonId, Mid
        /// and Unattended values captured during one connection start from their defaults on the
        /// next.
        /// </summary>
        private IServerConnection connection = new ServerConnection();
        private List<ISession> sessions;
        /// <summary>
        /// Tokens for the Prism subscriptions made in the LoggedIn handler. The LoggedOut handler
        /// disposes and clears them, so each login cycle begins without earlier subscriptions.
        /// </summary>
        private readonly List<SubscriptionToken> subscriptionTokens = [];
        /// <summary>
        /// Queue for launch and refresh actions. It is null when the factory was null or
        /// EnforcedLaunchEnabled was set to false; every ?. call on it then does nothing and
        /// requested actions are dropped.
        /// </summary>
        private IEntitlementActionScheduler entitlementActionScheduler;
        /// <summary>
        /// Created at most once in the LoggedIn handler. Disconnect sets it back to null so the
        /// next login can create a new one.
        /// </summary>
        private ShortcutsInstallEmitter shortcutsEmitter;
        /// <summary>
        /// Created on first use by ResetAllApplicationSessions. Its IsInProcess flag stops a second
        /// reset from starting while one is running.
        /// </summary>
        private ResetApplicationSessionEmitter resetApplicationEmitter;
        private bool brokerSessionTimedOutWithForeverSessionExisting;
        /// <summary>
        /// Replaced on each non-unattended login. DeleteResumptionMonitor disposes it at the next
        /// login and at logout.
        /// </summary>
        private IApplicationResumptionMonitor resumptionMonitor;
        /// <summary>
        /// Ids of shadow (collaboration) sessions. Each add or remove is copied to
        /// HorizonServer.CollaborationSessions.
        /// </summary>
        private List<string> shadowSessions;
        /// <summary>
        /// Kept as a SecureString. RequestLaunch hands it to the SDK as plain text and then clears
        /// it.
        /// </summary>
        private SecureString samlArtifact;
        private bool isWS1Access;
        /// <summary>
        /// Disconnect sets this and the LoggedOut handler clears it. While it is set, the
        /// SessionEnded handler returns right after raising SessionEnded, skipping the
        /// all-sessions-ended check and the recent-session file update.
        /// </summary>
        private bool isDisconnecting;
        /// <summary>
        /// With ClientFolder and RecentSessionFile, this builds the path of the recent-session file
        /// under the user's ApplicationData folder.
        /// </summary>
        private const string AppDataFolder = "Renvivan";
        private const string ClientFolder = "Renvivan Horizon Client";
        private const string RecentSessionFile = "RecentSession.txt";
        /// <summary>
        /// Line prefixes for the two lines that UpdateRecentSessionConnection writes.
        /// </summary>
        private const string DesktopNameKey = "DesktopName";
        private const string ServerUrlKey = "ServerURL";

        /// <summary>
        /// Created on first read, so callers never get null even before any session exists.
        /// </summary>
        public List<ISession> Sessions => sessions ??= [];

        /// <summary>
        /// Authority of the saved preference's URI, that is the host plus the port when it is not
        /// the scheme default. It is null when there is no preference.
        /// </summary>
        public string Name => ServerPreference?.Uri.Authority;

        public string Description { get; set; }

        public Uri Uri { get; private set; }

        /// <summary>
        /// Each read queries the SDK object, creating it if needed, and maps the SDK's certificate
        /// state onto the client enum.
        /// </summary>
        public CertificateState ServerTrustState => HorizonServer.GetCertificateState().ToCertificateState();

        public IServerConnection ServerConnection => connection;

        public IServerPreference ServerPreference => serverPreference;

        public IPreference Preference => preference;

        public IParametricPreference ParametricPreference { get; private set; }

        /// <summary>
        /// Lazy creation. If CreateHorizonServer returns null because the factory is missing, the
        /// ??= tries again on the next access.
        /// </summary>
        private IHorizonServer HorizonServer => horizonServer ??= CreateHorizonServer();

        public X509Certificate2Collection PeerCertificates => HorizonServer.GetPeerCertificates();

        /// <summary>
        /// Stores the dependencies and creates the entitlement action scheduler with this server as
        /// its owner. The saved server preference is looked up only after that.
        /// </summary>
        public Server(
            Uri uri,
            ILogger logger,
            IGroupPolicies groupPolicies,
            IPreference preference,
            IServerService serverService,
            IMonitorService monitorService,
            IAuthenticationScreenFactory authenticationScreenFactory,
            ISessionFactory sessionFactory,
            IEntitlementFactory entitlementFactory,
            IEventAggregator eventAggregator,
            IInstallationFileInfoFactory installationFileInfoFactory,
            IEntitlementActionSchedulerFactory entitlementActionSchedulerFactory,
            IHorizonServerFactory horizonServerFactory,
            IApplicationResumptionMonitorFactory applicationResumptionMonitorFactory,
            IClientService clientService
        )
        {
            Uri = uri;
            this.logger = logger;
            this.installationFileInfoFactory = installationFileInfoFactory;
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            this.serverService = serverService;
            this.monitorService = monitorService;
            this.authenticationScreenFactory = authenticationScreenFactory;
            this.sessionFactory = sessionFactory;
            this.entitlementFactory = entitlementFactory;
            this.eventAggregator = eventAggregator;
            this.entitlementActionScheduler = entitlementActionSchedulerFactory?.Create(this);
            this.horizonServerFactory = horizonServerFactory;
            this.applicationResumptionMonitorFactory = applicationResumptionMonitorFactory;
            this.clientService = clientService;
            
            // When the multi-server feature is enabled, first look for a saved server whose
            // secondary URI matches. The Connected handler records that secondary URI from the
            // SDK's effective URL, so connecting again through that URL resolves to the same saved
            // entry.
            if (!groupPolicies.IsFeatureDisabled(Features.MultiServees) )
            {
                logger.For().Info("Feature {feature} is enabled.", Features.MultiServees);
                serverPreference = preference.FindServer(s => s.IsSecondaryUri(uri));
            }
            // Used when the feature is disabled or no secondary URI matched: LoadServer keyed by
            // the given URI.
            if( serverPreference == null)
            {
                serverPreference = preference.LoadServer(uri);
            }
        }

        /// <summary>
        /// Applies group policy, parameters and preferences to the SDK object and starts the
        /// connection. The scheduler is started first. It returns false without connecting when
        /// serverService.Handoff takes the connection; otherwise it returns the SDK's Connect
        /// result.
        /// </summary>
        public bool Connect(IParametricPreference parametricPreference = null)
        {
            logger.For().Info("Connecting to {server} by {parametricType}", Uri, parametricPreference?.ParametricType ?? ParametricType.NA);

            entitlementActionScheduler?.Start();
            ParametricPreference = parametricPreference;
            // A non-empty HorizonId in the parameters marks WS1 access. That later changes
            // refresh-token handling at authentication and turns off auto sign-out on disconnect.
            IsWS1Access = !string.IsNullOrEmpty(ParametricPreference?.HorizonId);
            // A disposable SDK object from an earlier attempt is disposed and replaced, and
            // CreateHorizonServer attaches fresh handlers to the new one. A non-disposable object
            // is reused as is, keeping its handlers.
            if (horizonServer is IDisposable d)
            {
                d.Dispose();
                horizonServer = CreateHorizonServer();
            }

            // The saved WorkspaceOne host is applied before the Handoff check, which can end this
            // method early.
            HorizonServer.WorkspaceOneHostname = serverPreference.WorkspaceOneHost;
            // If the service takes over through Handoff, nothing below is applied to the
            // connection or the SDK object, and false is returned.
            if (serverService.Handoff(this, parametricPreference))
            {
                return false;
            }
            HorizonClient.Current().NoHorizonAddins = ParametricPreference?.NoHorizonAddins ?? false;
            ServerConnection.ServerAddress = Uri;
            ServerConnection.PrimaryServer = ServerPreference.Uri;
            // This method only ever sets Unattended to true. It returns to its default only when
            // Disconnect creates a new ServerConnection.
            if (ParametricPreference?.Unattended == true)
            {
                ServerConnection.Unattended = true;
            }

            logger.LogInformation("Current connection is Unattended? {Unattended}", ServerConnection.Unattended);

            // HorizonId and Mid are copied only for web launches, and each only when the
            // parameters supply it.
            if (ParametricPreference?.ParametricType == ParametricType.Web)
            {
                if (ParametricPreference.HorizonId != null)
                {
                    ServerConnection.HorizonId = ParametricPreference.HorizonId;
                    logger.LogInformation("Current connection HorizonId is {HorizonId}", ServerConnection.HorizonId);
                }

                if (ParametricPreference.Mid != null)
                {
                    ServerConnection.Mid = ParametricPreference.Mid;
                    logger.LogInformation("Current connection Mid is {Mid}", ServerConnection.Mid);
                }
            }

            // The policy wins when it is set, then the parameter, then the user preference. For
            // example, a null policy with a false parameter gives false even when the preference
            // is true.
            HorizonServer.AnonymousLoginEnabled = groupPolicies.UnauthenticatedAccessEnabled
                                                  ?? parametricPreference?.UnauthenticatedAccess
                                                  ?? preference.AnonymousLoginEnabled;
            // These Entra-related flags are needed before HorizonServer.Connect() so the protocol
            // layer knows whether Entra MFA behavior should vary for the subsequent negotiation.
            HorizonServer.EntraAuthLoginVADCAlwaysPrompt = groupPolicies.EntraAuthLoginVADCAlwaysPrompt ?? false;
            HorizonServer.EntraAuthLoginVADCEnabled = groupPolicies.EntraAuthLoginVADCEnabled ?? false;
            // EntraAuthLogin has no policy level: the parameter wins when given, otherwise the
            // user preference applies.
            HorizonServer.EntraAuthLogin = parametricPreference?.EntraAuthLogin ?? preference.EntraAuthLogin;
            
            // The client-wide flag needs both the client capability and the server setting
            // computed just above.
            HorizonClient.Current().EntraAuthSupported = HorizonClient.Current().CanEntraAuthLogin() && HorizonServer.EntraAuthLogin ;
            logger.For().Info("EntraAuthLogin: {0}", HorizonServer.EntraAuthLogin);

            // The SAML artifact and OAuth code are unwrapped from SecureString into plain strings
            // for the SDK. The OAuth code and redirect URL become empty strings when absent, while
            // the artifact can stay null.
            HorizonServer.SamlArtifact = ParametricPreference?.SAMLart?.ToPlainString();
            HorizonServer.OAuthCode = ParametricPreference?.OAuthCode?.ToPlainString() ?? string.Empty;
            HorizonServer.RedirectUrl = ParametricPreference?.RedirectUrl ?? string.Empty;
            // The tenant domain is pushed only when the parameters supply one; otherwise the SDK
            // object's existing value is left unchanged.
            string tenant = ParametricPreference?.DomainName;
            if (!string.IsNullOrEmpty(tenant))
            {
                HorizonServer.OAuthTenantDomain = tenant;
            }


            // For web launches, both the remembered per-server choice and the global preference
            // must be true. Other launches let a parameter override the preference. Only non-web
            // logins record LastLoginAsCurrentUser in the LoggedIn handler, which matches this
            // split.
            if (parametricPreference is {ParametricType: ParametricType.Web})
            {
                HorizonServer.LoginAsCurrentUserEnabled = serverPreference.LastLoginAsCurrentUser && preference.LoginAsCurrentUser;
                logger.For().Info("LoginAsCurrentUser: {0}, LastLoginAsCurrentUser: {1}", serverPreference.LastLoginAsCurrentUser, preference.LoginAsCurrentUser);
            }
            else
            {
                HorizonServer.LoginAsCurrentUserEnabled = parametricPreference?.LoginAsCurrentUser ?? preference.LoginAsCurrentUser;
                logger.For().Info("LoginAsCurrentUser is " + (HorizonServer.LoginAsCurrentUserEnabled ? "enabled" : "disabled"));
            }

            HorizonServer.AllowFallBackToNTLM = groupPolicies.AllowFallBackToNTLM ?? false;
            // True only when the policy list contains this server's host, compared
            // case-insensitively. A null list gives false.
            HorizonServer.AlwaysUseNTLM = groupPolicies.ServersAlwaysUseNTLM is not null && groupPolicies.ServersAlwaysUseNTLM.Any(s => Uri.Host.CompareNoCase(s) == 0);
            horizonServer.RecursiveUnlockEnabled = groupPolicies.RecursiveUnlockEnabled ?? true;
            // The client machine principal is passed to the SDK only when login-as-current-user is
            // enabled.
            if (HorizonServer.LoginAsCurrentUserEnabled)
            {
                HorizonServer.ClientMachinePrincipal = groupPolicies.ClientMachinePrincipal;
            }

            HorizonServer.ListSmartCardCertsOnly = groupPolicies.ListSmartCardCertsOnly ?? false;
            HorizonServer.EnableSmartCardSSO = groupPolicies.EnableSmartCardSSO ?? true;
            HorizonServer.UsbRedirectionEnabled = groupPolicies.UsbRedirInstalled ?? false;
            // Needs the TrueSSO feature enabled and either an absolute IDP URL or a SAML artifact
            // in the parameters. Uri.IsWellFormedUriString returns false for null, so a connect
            // without parameters leaves it disabled.
            HorizonServer.TrueSSOUnlockEnabled = !groupPolicies.IsFeatureDisabled(Features.TrueSSO)
                                                 && (Uri.IsWellFormedUriString(ParametricPreference?.IDPUrl, UriKind.Absolute) || ParametricPreference?.SAMLart != null);
            // True when no TitanVersion parameter was given, including when there are no
            // parameters at all.
            HorizonServer.TitanEnabled = string.IsNullOrEmpty(ParametricPreference?.TitanVersion);

            // Code download needs the AutoUpdate feature enabled and the plugin-update policy
            // unset or true. An explicit false policy turns it off.
            HorizonClient.Current().CodeDownloadV2Supported = !groupPolicies.IsFeatureDisabled(Features.AutoUpdate) &&
                (groupPolicies.AllowPluginUpdate == null || groupPolicies.AllowPluginUpdate.Value);
            // Dynamic path support stays on unless the policy is explicitly false.
            HorizonClient.Current().BlastDynamicPathSupported =
                (groupPolicies.AllowBlastDynamicPath == null || groupPolicies.AllowBlastDynamicPath.Value);

            // Returns the SDK's result. From here on, the handlers attached in AddEventHandlers
            // report progress, authentication requests and errors.
            return HorizonServer.Connect();
        }

        /// <summary>
        /// Creates the SDK object through the factory and attaches all handlers to it. It returns
        /// null, with no handlers attached, when the factory is missing or returns null.
        /// </summary>
        private IHorizonServer CreateHorizonServer()
        {
            IHorizonServer horizonServer = horizonServerFactory?.Create(this);

            if (horizonServer != null)
            {
                AddEventHandlers(horizonServer);
            }

            return horizonServer;
        }

        /// <summary>
        /// The lifted negation turns a null DisableClientIdleTimeOutMessage into null, which ??
        /// turns into true, so the message shows unless the policy is true. A warning also needs a
        /// meaningful non-forever application session, or a meaningful forever session while signed
        /// in anonymously.
        /// </summary>
        private bool ShouldShowIdleTimeoutWarning()
        {
            bool showWarning = (!groupPolicies.DisableClientIdleTimeOutMessage ?? true) &&
                              (HasMeaningfulNonForeverAppSession || (HasMeaningfulForeverSession && IsAnonymousAuthenticated));

            logger.LogDebug($"Show the session idle timeout warning: {showWarning}");
            return showWarning;
        }

        /// <summary>
        /// Writes a small text file naming the latest desktop and the server URL, or deletes it
        /// when deleteIfNoSessions is set. Callers reach it only when the UrlRedirToConnectedAgent
        /// policy is true. Any exception is logged and not rethrown, so a file problem does not
        /// interrupt session handling.
        /// </summary>
        private void UpdateRecentSessionConnection(ISession session, bool deleteIfNoSessions = false)
        {
            try
            {
                var basePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    AppDataFolder,
                    ClientFolder);
                var filePath = Path.Combine(basePath, RecentSessionFile);

                // The delete path returns before Directory.CreateDirectory runs, so deleting never
                // creates folders.
                if (deleteIfNoSessions)
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        logger.For().Debug("Deleted RecentSession.txt as session count is zero.");
                    }
                    return;
                }

                Directory.CreateDirectory(basePath);

                // An application session or a null session gives an empty desktop name, but the
                // server URL is still written.
                var desktopName = session != null && session.IsDesktop ? session.Name : string.Empty;
                var serverUrl = Uri?.ToString() ?? string.Empty;

                // Uri is set in the constructor, so this branch runs only when Uri is null and the
                // session is not a desktop.
                if (string.IsNullOrEmpty(desktopName) && string.IsNullOrEmpty(serverUrl))
                {
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                        logger.For().Debug("Deleted RecentSession.txt as both DesktopName and ServerURL are empty.");
                    }
                    return;
                }

                // For a desktop session named Desk1 on server U, this produces two lines,
                // "DesktopName: Desk1" and "ServerURL: " followed by U as a string. WriteAllText
                // replaces any earlier content.
                var content = $"{DesktopNameKey}: {desktopName}\n{ServerUrlKey}: {serverUrl}";
                logger.For().Debug("Writing to RecentSession.txt: {Content}", content);
                File.WriteAllText(filePath, content);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, deleteIfNoSessions ? $"Failed to delete RecentSession.txt" : $"Failed to write RecentSession.txt");
            }
        }

        /// <summary>
        /// Connects each SDK event to a service call, a preference update or a Prism event. Most
        /// handlers are lambdas that capture both this and the given server. The five tunnel events
        /// and the partner launch request use named methods instead.
        /// </summary>
        private void AddEventHandlers(IHorizonServer server)
        {
            server.Connecting.Handler += (_) =>
            {
                serverService.Connecting(this);
            };
            server.Connected.Handler += (_) =>
            {
                // On success, the Guid, the WorkspaceOne host and the effective URL (as an HTTPS
                // secondary URI) are stored and saved before serverService is told about the
                // connection.
                serverPreference.Guid = server.Guid;
                serverPreference.WorkspaceOneHost = server.WorkspaceOneHostname;
                serverPreference.SetSecondaryUri(horizonServer?.EffectiveUrl?.BuildHttpsUri());
                preference.SaveServer(serverPreference);
                serverService.Connected(this);
            };
            server.ConnectionFailed.Handler += (error) =>
            {
                serverService.ConnectionFailed(this, error);
            };
            server.Handoff.Handler += _ =>
            {
                // Copies the SDK's current WorkspaceOne hostname into the preference, without
                // saving it, then asks the service to hand off with the current parameters.
                serverPreference.WorkspaceOneHost = WorkspaceOneHostname;
                serverService.Handoff(this, ParametricPreference);
            };
            server.AuthenticationFailed.Handler += (error) =>
            {
                serverService.AuthenticationFailed(this, error);
            };
            server.AuthenticationRequired.Handler += (IHorizonAuthentication auth) =>
            {
                // A certificate the user has approved is recorded and saved as valid for this
                // server.
                if (server.GetCertificateState() == HorizonCertificateState.Approved)
                {
                    serverPreference.IsValidCertificate = true;
                    preference.SaveServer(serverPreference);                    
                }

                // Remember the last RSA user on this server
                if (ServerConnection.RsaUserName != null && groupPolicies.DontDisplayLastUserName == false)
                {
                    // Here a null DontDisplayLastUserName policy blocks saving, because the test
                    // is == false. The LoggedIn handler instead saves unless the policy is true.
                    serverPreference.LastRSAUser = ServerConnection.RsaUserName;
                    preference.SaveServer(serverPreference);
                }

                // The factory picks the screen for the authentication the SDK asked for. The
                // refresh-token screen is answered here without showing anything to the user.
                var screen = authenticationScreenFactory.CreateScreen(this, auth);
                if (screen.Name == AuthenticationScreen.OAuthRefreshTokenScreenName)
                {
                    if (IsWS1Access)
                    {
                        // WS1 mode requires authenticate as is.
                        ServerPreference.LastRefreshToken = null;
                        SubmitOAuthRefreshToken(null, null);
                        return;
                    }
                    
                    // Submit refresh of the OAuth during auto login attempts.
                    ServerPreference.LastRefreshToken = null;
                    // A ForcePrivateMode policy of true sends a null token. The tenant comes from
                    // the policy domain, then the parameter, then the last saved domain.
                    SubmitOAuthRefreshToken(
                        (groupPolicies.ForcePrivateMode == true) ? null : ParametricPreference?.RefreshToken ?? ServerPreference.LastRefreshToken,
                        groupPolicies.DomainName ?? ParametricPreference?.DomainName ?? ServerPreference.LastDomain);
                    return;
                }

                // Remove cached refresh token if user submits token and enters login flow again
                ServerPreference.LastRefreshToken = null;

                // alert the user that we are not connected yet
                serverService.AuthenticationRequired(screen);
            };
            server.Authenticating.Handler += (_) =>
            {
                serverService.Authenticating(this);
            };
            server.LoggedIn.Handler += (_) =>
            {
                // A web launch marked as a shadow session that names an entitlement has that
                // entitlement recorded as a shadow session once login succeeds.
                if (ParametricPreference is { ParametricType: ParametricType.Web } &&
                    ParametricPreference.IsShadowSession &&
                    !string.IsNullOrEmpty(ParametricPreference.Entitlement))
                {
                    // Even on failure, the session is added into the list of shadow sessions.
                    // Later logic will cleanup shadow sessions that fail to be established in the process of applying
                    // settings to launch the desktop session. The clean up must take place after the settings are
                    // applied and ready for launching.
                    AddShadowSession(ParametricPreference.Entitlement);
                }
                // Secrets from the parameters and the cached refresh token are discarded now that
                // login has completed.
                ParametricPreference?.ClearSensitiveInfo();
                ServerPreference.LastRefreshToken = null;
                // The user name is kept when the DontDisplayLastUserName policy is null or false,
                // and the RSA user below follows the same rule. The domain is kept whenever it is
                // known.
                if (ServerConnection.UserName != null && groupPolicies.DontDisplayLastUserName != true)
                {
                    // Remember the last user on this server
                    serverPreference.LastUsername = ServerConnection.UserName;
                }
                if (ServerConnection.DomainName != null)
                {
                    serverPreference.LastDomain = ServerConnection.DomainName;
                }

                if (ServerConnection.RsaUserName != null && groupPolicies.DontDisplayLastUserName != true)
                {
                    // Remember the last RSA user on this server
                    serverPreference.LastRSAUser = ServerConnection.RsaUserName;
                }

                // Web launches only read LastLoginAsCurrentUser in Connect, so it is recorded only
                // for other launch types.
                if (ParametricPreference?.ParametricType != ParametricType.Web)
                {
                    // Remember the last login as current user state on this server
                    serverPreference.LastLoginAsCurrentUser = horizonServer.LastLoginAsCurrentUser;
                }

                // One save covers all the remembered fields above. Any monitor left from an
                // earlier login is then disposed before a new one is created.
                preference.SaveServer(serverPreference);
                DeleteResumptionMonitor();

                // Create the application session resumption monitor if needed, which controls the occurrence of the resuming
                // prompt. Start the resumption monitor to create the application sessions according the user selection.
                if (!ServerConnection.Unattended)
                {
                    // The factory may return null, and each ?. call then does nothing. AuthDone
                    // tells the new monitor that authentication has finished.
                    resumptionMonitor = applicationResumptionMonitorFactory?.Create(this);
                    resumptionMonitor?.AuthDone();
                    // Both subscriptions run on the UI thread and keep a strong reference to their
                    // handler (the third Subscribe argument), so they stay active until the tokens
                    // are disposed at logout. OpenApplicationsEvent carries a server, hence the
                    // identity check.
                    subscriptionTokens.Add(eventAggregator.GetEvent<OpenApplicationsEvent>()?.Subscribe((server) =>
                    {
                        if (server == this)
                        {
                            // Do the resumption after the user selects which applications to be streamed.
                            resumptionMonitor?.StartAppResumption();
                        }
                    }, ThreadOption.UIThread, true));

                    // SessionConnectedEvent is not filtered by server: any connected application
                    // session that is not multi-launch and not prelaunch starts this server's
                    // resumption.
                    subscriptionTokens.Add(eventAggregator.GetEvent<SessionConnectedEvent>()?.Subscribe((session) =>
                    {
                        // For the case if the check box "Do not reconnect Horizon applications when the Horizon Client quits" is unchecked in the past, but the zero session's policy is checked later.
                        if (session.IsApplication && !session.IsMultiLaunchMode && !session.InPrelaunchMode)
                        {
                            resumptionMonitor?.StartAppResumption();
                        }
                    }, ThreadOption.UIThread, true));
                }

                serverService.LoggedIn(this);
                // The shortcuts emitter is made only for logins that are not unattended and not
                // WS1 mode, and only if none exists yet. Disconnect clears it so a later login can
                // create a new one.
                if (ParametricPreference?.Unattended != true && !server.IsWs1Mode && shortcutsEmitter == null)
                {
                    logger.LogDebug("Create shortcuts emitter for {ServerURL}", Uri);
                    shortcutsEmitter = new ShortcutsInstallEmitter(eventAggregator, groupPolicies, ParametricPreference, this, serviceTo: serverService);
                }
                else
                {
                    logger.LogDebug("No need to create shortcuts emitter for {ServerURL}", Uri);
                }
            };
            server.BrokerErrorNotAuthenticated.Handler += (error) =>
            {
                serverService.NotAuthenticatedError(this, error);
            };
            server.BrokerErrorConfiguration.Handler += (error) =>
            {
                serverService.ConfigurationError(this, error);
            };
            server.BrokerErrorKillSession.Handler += (error) =>
            {
                serverService.KillSessionError(this, error);
            };
            server.BrokerErrorNotEntitled.Handler += (error) =>
            {
                serverService.NotEntitledError(this, error);
            };
            server.BrokerErrorUnsupportedClientVersion.Handler += (error) =>
            {
                serverService.UnsupportedVersionError(this, error);
            };
            // The event passes a parameter bag. It is ignored silently unless both the Message and
            // ClientUpdateInfo entries are present.
            server.BrokerWarningRestrictedClientVersion.Handler += (eventParams) =>
            {
                if (eventParams is null || !eventParams.Contains("Message") || !eventParams.Contains("ClientUpdateInfo"))
                {
                    return;
                }

                var message = eventParams.Get<string>("Message");
                var details = eventParams.Get<IHorizonClientUpdateInfo>("ClientUpdateInfo");
                serverService.WarnClientVersionRestricted(this, message, new ClientUpdateInfo(details));
            };
            server.ServerErrorNotInCompliance.Handler += (error) =>
            {
                serverService.NotInComplianceError(this, error);
            };
            server.ErrorWarning.Handler += (error) =>
            {
                serverService.Warning(this, error);
            };
            server.ErrorGeneral.Handler += (error) =>
            {
                serverService.GeneralError(this, error);
            };
            server.ErrorCodeMonitor.Handler += (error) =>
            {
                serverService.CodeMonitorError(this, error);
            };
            // The raw SDK entitlement is wrapped through the factory before the service sees it.
            server.Launching.Handler += (entitlement) =>
            {
                serverService.EntitlementLaunching(this, entitlementFactory.Create(this, entitlement));
            };
            server.LaunchFailed.Handler += (error) =>
            {
                serverService.LaunchFailed(this, error);
            };
            // Same bag check as the restricted-version handler. The message and update info then
            // go to the LaunchFailed overload that takes them.
            server.LaunchFailedWithErrorAndUpdateInfo.Handler += (eventParams) =>
            {
                if (eventParams is null || !eventParams.Contains("Message") || !eventParams.Contains("ClientUpdateInfo"))
                {
                    return;
                }

                var message = eventParams.Get<string>("Message");
                var details = eventParams.Get<IHorizonClientUpdateInfo>("ClientUpdateInfo");
                serverService.LaunchFailed(this, message, new ClientUpdateInfo(details));
            };
            server.PrelaunchFailed.Handler += (error) =>
            {
                serverService.PrelaunchFailed(this, error);
            };
            server.LaunchSwitchProtocol.Handler += (protocolSwitchInfo) =>
            {
                // The launch item id must resolve to an entitlement here, because its Protocol is
                // read for the log line without a null check.
                IEntitlement existingEntitlement = LookupEntitlement(protocolSwitchInfo.launchItemId);
                logger.LogError($"Protocol mismatch for {protocolSwitchInfo.launchItemId}, " +
                    $"existing protocol is {protocolSwitchInfo.existingProtocol.ToString()}, " +
                    $"preferred protocol is {existingEntitlement.Protocol.ToString()}");

                // When the server's existing protocol is PCoIP, the handler only logs a warning.
                // For any other protocol it publishes SwitchProtocolEvent with this server, the
                // entitlement id and the converted protocol.
                switch (protocolSwitchInfo.existingProtocol) {
                     case HorizonProtocol.HorizonProtocolPCoIP:
                         // No longer supported in this build, discard stored PCoIP preference
                         logger.For().Warn("Server does not support this client's preferred protocol and the stored protocol is PCoIP which is no longer supported. It will be discarded.");
                         break;
                    default:
                        logger.For().Warn("Display protocol is not same as user preferred: " + protocolSwitchInfo.existingProtocol.ToRemoteProtocol().ToString());
                        eventAggregator.GetEvent<SwitchProtocolEvent>().Publish(new SwitchProtocolEventArgs()
                        {
                            Server = this,
                            EntitlementId = protocolSwitchInfo.launchItemId,
                            ExistingProtocol = protocolSwitchInfo.existingProtocol.ToRemoteProtocol()
                        });
                        break;
                }
                
            };

            server.LaunchRetry.Handler += (retryInfo) =>
            {
                // Forwards the entitlement id and the retry timeout in seconds to the service.
                serverService.EntitlementLaunchRetrying(this, retryInfo.launchItemId, retryInfo.retryTimeoutSeconds);
            };

            // Loading starts the icon download, informs the resumption monitor and notifies the
            // service. The AllIconsReady handler below installs shortcuts and registers file
            // associations.
            server.Loaded.Handler += (_) =>
            {
                server.DownloadAllIcons();
                resumptionMonitor?.EntitlementsLoaded();
                serverService.EntitlementsUpdated(this);
            };
            server.AllIconsReady.Handler += (_) =>
            {
                eventAggregator.GetEvent<EntitlementIconsReadyEvent>().Publish(this);
                // shortcutsEmitter is null for unattended or WS1 logins, so no shortcuts are
                // installed for them.
                shortcutsEmitter?.InstallShortcuts();
                RegisterAppAssociationsAsync();
            };
            server.RemoteApplicationsLoaded.Handler += (_) =>
            {
                logger.For().Debug("ProcessManager: broker remote applications loaded.");
                // Raises the public RemoteApplicationsLoaded event. With no subscribers, nothing
                // happens.
                RemoteApplicationsLoaded?.Invoke();
            };
            server.FileInstallInfoAllReady.Handler += (_) =>
            {
                logger.For().Debug("File installation information ready");
                serverService.OnFileInstallInfoAllReady(this);
            };
            server.FileInstallDone.Handler += (installationInfo) =>
            {
                logger.For().Debug("File installation done");
                serverService.OnFileInstallDone(this, new InstallationInfo(installationInfo));
            };
            server.FileInstallAllDone.Handler += (_) =>
            {
                logger.For().Debug("All file installations done");
                serverService.OnFileInstallAllDone(this);
            };
            server.Locked.Handler += (_) =>
            {
                logger.LogInformation("Disconnect non-forever app sessions after SSO locked.");

                // If a non-forever app session existing, then disconnect it.
                // Foreground looping logic will cause a pop up to warn reconnpect is required.
                var activeAppSessions = Sessions.Where(s => s.IsApplication && !s.IsForeverSession).ToList();
                // ToList takes a copy first, so if disconnecting a session changes Sessions, the
                // loop is not affected.
                foreach (var session in activeAppSessions)
                {
                    logger.LogInformation("Disconnect {Session}.", session.Id);
                    session.Disconnect();
                }
            };
            server.Unlocking.Handler += (_) =>
            {
                serverService.Unlocking(this);
            };
            server.Unlocked.Handler += (_) =>
            {
                // After an unlock, the monitor is told again that authentication is done, the
                // entitlement list is refreshed and ServerUnlockedEvent is published.
                resumptionMonitor?.AuthDone();
                server.RefreshLaunchItemList();
                eventAggregator?.GetEvent<ServerUnlockedEvent>()?.Publish(this);
            };
            server.GetAuthStatusDone.Handler += (_) =>
            {
                serverService.GetAuthStatusDone(this);
            };
            server.LoggingOut.Handler += (_) =>
            {
                serverService.LoggingOut(this);
            };
            server.LogoutRequired.Handler += (url) =>
            {
                serverService.LogoutRequired(this, url);
            };
            server.LoggedOut.Handler += (_) =>
            {
                // Logout clears the disconnecting flag, disposes the monitor, notifies the service
                // and drops every login-time subscription, so the next login subscribes fresh.
                isDisconnecting = false;
                DeleteResumptionMonitor();
                serverService.LoggedOut(this);
                subscriptionTokens.ForEach(token => token.Dispose());
                subscriptionTokens.Clear();
            };
            server.SessionCreated.Handler += (s) =>
            {
                // might happen when session reconnect, ignore if exist
                if (LookupSession(s.Id) != null)
                {
                    return;
                }

                ISession session = sessionFactory.CreateSession(this, s);
                // A policy value wins. Without one, application sessions use the server-level
                // scaling setting and desktops use their own session preference.
                session.AllowDisplayScaling = groupPolicies.AllowDisplayScaling ?? (session.IsApplication ? ServerPreference.IsAppScalingEnabled : session.Preference.AllowDisplayScaling);

                // store the previously cached URLs in session
                IHorizonEntitlement entitlement = server.LookupEntitlement(session.Id);
                // Redirect URLs cached on the matching entitlement are added to the session and
                // then cleared from the entitlement, so each cached URL is handed over once.
                if (entitlement != null)
                {
                    var urls = entitlement.GetRedirectUrls();
                    if (urls != null)
                    {
                        foreach (var u in urls)
                        {
                            session.AddRedirectUrl(u);
                        }
                        entitlement.ClearRedirectUrls();
                    }
                }
                
                // MMR is changed only when the policy sets it; otherwise the session keeps its own
                // value.
                if (groupPolicies.ClientEnableMMR != null)
                {
                    session.ClientEnableMMR = groupPolicies.ClientEnableMMR.Value;
                }

                // WebRTC redirection uses the policy when set, otherwise the user preference.
                session.SetEnableWebRTCRedirection(
                    groupPolicies.EnableWebRTCRedirection ?? preference.IsWebRTCRedirectionEnabled
                );

                // Desktops only. A true policy syncs Caps, Num and Scroll Lock, a false policy
                // syncs none, and with no policy the session's stored mode is cast to ToggleKey.
                if (session.IsDesktop)
                    session.SetAutoSyncToggleKeysMode(
                        groupPolicies.AutoSyncToggleKeys != null
                            ? (bool)groupPolicies.AutoSyncToggleKeys ? ToggleKey.CapsLock | ToggleKey.NumLock | ToggleKey.ScrollLock : ToggleKey.NoLock 
                            : (ToggleKey)session.Preference.AutoSyncToggleKeysMode);
                
                // The session joins Sessions only if it connects. A failed prelaunch is only
                // logged; any other failure reports a launch failure with no error text.
                if (session.Connect(preference))
                { 
                    // Init for local IME, 
                    // for the case local IME enabled in endpoint and the session not turn off local IME, to avoid blocking input.
                    bool isLocalIMEEnabled = session.IsApplication ? serverPreference.IsLocalIMEEnabled : session.Preference.IsLocalIMEEnabled;
                    // For example, local IME turned off in settings while the endpoint has it
                    // enabled gives true.
                    if (!isLocalIMEEnabled && clientService.IsLocalIMEEnabledInEndPoint)
                    {
                        logger.For().Warn("Local IME is enabled in endpoint, to avoid blocking input, " +
                                                 "enable local IME implicitly");
                        isLocalIMEEnabled = true;
                    }
                    
                    session.SetLocalIMEEnable(isLocalIMEEnabled);

                    // The session is added before SessionCreatedEvent is published, so listeners
                    // can already find it with LookupSession.
                    Sessions.Add(session);
                    eventAggregator.GetEvent<SessionCreatedEvent>().Publish(this);
                    if (groupPolicies.UrlRedirToConnectedAgent == true)
                    {
                        logger.LogDebug("UpdateRecentSessionConnection called on adding session");
                        UpdateRecentSessionConnection(session);
                    }
                }
                else if (session.InPrelaunchMode)
                {
                    logger.LogError("Session created with error during PreLaunch for {SessionId}.", session.Id);
                }
                else
                {
                    serverService.LaunchFailed(this, null);
                }
            };
            server.SessionConnected.Handler += (_) =>
            {
                serverService.SessionConnected(this);
            };
            server.SessionTrueSSOUnlock.Handler += (args) =>
            {
                serverService.TrueSSOUnlock(this, args.name, args.session, args.token);
            };
            server.TrueSSOUnlockSamlAuthn.Handler += (args) =>
            {
                // Only absolute http or https URLs are opened in the browser. The log records
                // scheme, host and path but not the query, and an unparsable URL is logged only by
                // its length.
                if (Uri.TryCreate(args.Url, UriKind.Absolute, out var unlockUrl))
                {
                    if (!Uri.UriSchemeHttps.Equals(unlockUrl.Scheme, StringComparison.OrdinalIgnoreCase) && !Uri.UriSchemeHttp.Equals(unlockUrl.Scheme, StringComparison.OrdinalIgnoreCase))
                    {
                        logger.For().Error("Unsupported SAML unlock redirect URL scheme '{Scheme}'.", unlockUrl.Scheme);
                    }
                    else
                    {
                        logger.For().Info("Opening SAML unlock redirect URL in browser: {Scheme}://{Host}{Path}",
                            unlockUrl.Scheme, unlockUrl.Host, unlockUrl.AbsolutePath);
                        unlockUrl.Open();
                    }
                }
                else
                {
                    logger.For().Error("Invalid SAML unlock redirect URL received (length={Length}).", args.Url?.Length ?? 0);
                }
                // Whatever happened with the URL, the saved WorkspaceOne host is cleared and
                // persisted.
                serverPreference.WorkspaceOneHost = "";
                preference.SaveServer(serverPreference);
            };
            server.SessionEnded.Handler += (s) =>
            {
                // Sessions this server does not track are ignored, so an end event for a session
                // whose launch failed changes nothing.
                ISession session = Sessions.FirstOrDefault(x => x.Id.Equals(s.Id));
                if (session is null)
                {
                    return;
                }
                if (!Sessions.Remove(session))
                {
                    // This session is not in the list, probably the launch failed previously
                    return;
                }

                // Subscribers hear about every removed session, including during disconnect or
                // prelaunch, because the early returns come after this call.
                SessionEnded?.Invoke(session);

                if (isDisconnecting)
                {
                    return;
                }

                // Handle Preflight PreLaunch
                if (s.InPrelaunchMode)
                {
                    return;
                }

                // Handle force dumping user
                if (!(HasPendingLaunch || MeaningfulSessions.Any()))
                {
                    // When no launch is pending and no meaningful session remains, a stolen last
                    // session first hides the client and moves it to the background, and then the
                    // service is told that all sessions ended.
                    if (s.DisconnectedReason == HorizonSessionDisconnectedReason.SessionDisconnectedReasonStolen)
                    {
                        logger.For().Info("All sessions are stolen, move client to background, and logoff server.");
                        serverService.IsBackground = true;
                        eventAggregator.GetEvent<ClientHideEvent>().Publish();
                    }

                    serverService.AllSessionsEnded(this);
                }

                // The recent-session file then follows the last session left in list order, or is
                // deleted when none remain.
                if (groupPolicies.UrlRedirToConnectedAgent == true)
                {
                    if (Sessions.Count > 0)
                    {
                        logger.LogDebug("UpdateRecentSessionConnection called on ending session");
                        var lastSession = Sessions[Sessions.Count - 1];
                        UpdateRecentSessionConnection(lastSession);
                    }
                    else
                    {
                        UpdateRecentSessionConnection(null, true);
                    }
                }
            };
            server.IdleTimeoutWarning.Handler += (hzServer) =>
            {
                // The service gets the SDK's prompt time before idle timeout only when
                // ShouldShowIdleTimeoutWarning allows it.
                if (ShouldShowIdleTimeoutWarning())
                {
                    serverService.IdleTimeoutWarning(this, hzServer.PromptTimeBeforeIdleTimeout);
                }
            };
            // On idle timeout, pending resumption, queued actions and in-progress launches are
            // cancelled before the home view is shown.
            server.IdleTimeout.Handler += (hzServer) =>
            {
                logger.For().Info("Session idle timed out in server {ServerUri}", Uri);

                // Cancel any pending entitlement action before display home window
                resumptionMonitor?.CacnelAppResumption();
                CancelEntitlementActions();
                CancelLaunchItemConnect();

                // Disconnect directly if sign on as an anonymous user
                if (IsAnonymousAuthenticated)
                {
                    // An anonymous sign-in disconnects the whole server instead of locking it.
                    Disconnect();
                    return;
                }

                // Read before LockSSO because the Locked handler disconnects exactly these
                // non-forever application sessions.
                var proceedWithIdleTimeOut = HasMeaningfulNonForeverAppSession;

                // Idle timeout causes server session be disconnected
                eventAggregator?.GetEvent<ShowServerHomeEvent>()?.Publish(this);
                server.LockSSO();

                if (proceedWithIdleTimeOut)
                {
                    serverService.IdleTimeout(this);
                }
            };
            server.BrokerSessionTimeoutWarning.Handler += (args) =>
            {
                // Republishes the SDK's warning time in seconds and its message as a Prism event.
                eventAggregator.GetEvent<BrokerSessionTimeoutWarningEvent>().Publish(new BrokerSessionTimeoutWarningEventArgs()
                {
                    Server = this,
                    WarningTime = args.warningTimeSeconds,
                    WarningMessage = args.warningMessage
                });
            };
            server.BrokerSessionTimeout.Handler += (message) =>
            {
                serverService.ServerTimedOut(this, message);
            };
            server.ShortcutsInstalled.Handler += (s) =>
            {
                logger.LogDebug("Shortcuts are installed successfully for server {ServerUri}.", Uri);
                // The shortcut data reported by the SDK replaces the saved copy, which
                // InstallShortcuts and the uninstall methods later pass back to the SDK.
                serverPreference.Shortcuts = s;
                preference.SaveServer(serverPreference);
                eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Publish(new ShortcutsUpdatedEventArgs()
                {
                    Server = this,
                    IsInstalled = true
                });
            };
            server.ShortcutsUninstalled.Handler += (_) =>
            {
                eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Publish(new ShortcutsUpdatedEventArgs()
                {
                    Server = this,
                    IsInstalled = false
                });
            };
            server.SmartCardRemoved.Handler += (_) =>
            {
                eventAggregator.GetEvent<SmartCardRemovedEvent>().Publish(this);
            };
            server.AppAssociationRegistered.Handler += (appExtensions =>
            {
                logger.LogDebug($"Register AppAssociations succeed for server {Uri}");
                // Registering and unregistering both overwrite the saved file-redirection list
                // with what the SDK reports, and both publish the outcome.
                SaveHorizonAppExtensionsToPref(appExtensions);
                eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Publish(new AppAssociationUpdatedEventArgs()
                {
                    Server = this,
                    IsRegistered = true
                });
            });
            server.AppAssociationUnregistered.Handler += (appExtensions =>
            {
                logger.LogDebug($"Unregister AppAssociations succeed for server {Uri}");
                SaveHorizonAppExtensionsToPref(appExtensions);
                eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Publish(new AppAssociationUpdatedEventArgs()
                {
                    Server = this,
                    IsRegistered = false
                });
            });
            server.CertificateError.Handler += (arg) =>
            {
                // The SDK connection is wrapped in SecondaryConnection, which is later given to
                // ProceedToConnection to continue the connection or disconnect.
                eventAggregator.GetEvent<ServerCertificateErrorEvent>().Publish(new ServerCertificateErrorEventArgs()
                {
                    Server = this,
                    Url = arg.Url,
                    PeerCertificateErrorCode = arg.ErrorCode.ToPeerCertificateErrorCode(),
                    Error = arg.ErrorMessage,
                    Certificates = arg.Certificates,
                    SecondaryConnection = new SecondaryConnection(arg.Connection)
                });
            };
            // Named methods are used here so RemoveEventHandlers can detach these same delegates
            // with -=.
            server.TunnelNetworkInterrupted.Handler += OnTunnelNetwworkInterrupted;
            server.TunnelSocketError.Handler += OnTunnelSocketError;
            server.TunnelDisconnected.Handler += OnTunnelDisconnectAndLogOff;
            server.TunnelReconnectDisallowed.Handler += OnTunnelDisconnectAndLogOff;
            server.TunnelGeneralError.Handler += OnTunnelDisconnectAndLogOff;
            server.PartnerAppLaunchRequest.Handler += PartnerAppLaunchRequestHandler;
            server.NetworkValidationFailed.Handler += (message) =>
            {
                serverService.NetworkValidationFailed(this, message);
            };
        }

        /// <summary>
        /// Detaches only the five tunnel handlers. The null check matters because Disconnect passes
        /// the field, which may never have been created.
        /// </summary>
        private void RemoveEventHandlers(IHorizonServer server)
        {
            if(server is not null)
            {
                logger.For().Debug("Remove the registered event handlers for the server {uri}", Uri);
                server.TunnelNetworkInterrupted.Handler -= OnTunnelNetwworkInterrupted;
                server.TunnelSocketError.Handler -= OnTunnelSocketError;
                server.TunnelDisconnected.Handler -= OnTunnelDisconnectAndLogOff;
                server.TunnelReconnectDisallowed.Handler -= OnTunnelDisconnectAndLogOff;
                server.TunnelGeneralError.Handler -= OnTunnelDisconnectAndLogOff;
            }
        }

        /// <summary>
        /// Disposes the monitor when it is disposable and always clears the reference.
        /// </summary>
        private void DeleteResumptionMonitor()
        {
            (resumptionMonitor as IDisposable)?.Dispose();
            resumptionMonitor = null;
        }

        /// <summary>
        /// Turns a launch request from a partner app into a queued launch action. PCoIP and None
        /// become null, so PrepareLaunch falls back to stored preferences and entitlement defaults.
        /// </summary>
        private void PartnerAppLaunchRequestHandler(HorizonLaunchRequest request)
        {
            logger.LogDebug("Received launch request for '{Entitlement}' from partner app.", request.launchItemId);

            RemoteProtocol? protocol = request.launchProtocol.ToRemoteProtocol();
            switch (protocol)
            {
                case RemoteProtocol.PCoIP:
                    logger.For().Warn("PCoIP protocol specified via controller API is not supported and will be discarded.");
                    protocol = null;
                    break;
                case RemoteProtocol.None:
                    protocol = null;
                    break;
                default:
                    break;
            }

            // USB and hide-client settings come from the parameters this server was connected
            // with; the layout, protocol and SAML artifact come from the request.
            RequestEntitlementAction(new EntitlementLaunchRequest(serverService)
            {
                Entitlement = request.launchItemId,
                ParametricPreference = new ControllerApiPreference
                {
                    DesktopLayout = request.launchLayout.ToDesktopLayout(),
                    DesktopProtocol = protocol,
                    AppProtocol = protocol,
                    SAMLart = request.samlArtifact,
                    HideClientAfterLaunchSession = ParametricPreference?.HideClientAfterLaunchSession,
                    AutoConnectUsbOnStartup = ParametricPreference?.AutoConnectUsbOnStartup,
                    AutoConnectUsbOnInsert = ParametricPreference?.AutoConnectUsbOnInsert
                }
            });
            // Published after queueing, so listeners can process the queue with
            // ProcessEntitlementRequest.
            eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(this);
        }

        /// <summary>
        /// Lazy query: it is evaluated again each time it is enumerated.
        /// </summary>
        public IEnumerable<ISession> MeaningfulSessions => Sessions.Where(s => s.IsMeaningful);

        public bool HasMeaningfulNonForeverAppSession => Sessions.Any(s => s.IsMeaningful && s.IsApplication && !s.IsForeverSession);

        /// <summary>
        /// Sessions with a positive LogoffAfterDisconnectMins. Zero or negative values are
        /// excluded.
        /// </summary>
        public IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection => Sessions.Where(s => s.LogoffAfterDisconnectMins > 0);

        public bool HasMeaningfulForeverSession => Sessions.Where(s => s.IsMeaningful).Any(s => s.IsForeverSession);

        public bool BrokerSessionTimedOutWithForeverSessionExisting 
        {
            get => brokerSessionTimedOutWithForeverSessionExisting;
            set
            {
                brokerSessionTimedOutWithForeverSessionExisting = value;
            }
        }

        /// <summary>
        /// Entitlements of application sessions that have remotable content
        /// </summary>
        public IEnumerable<IEntitlement> MeaningfulApplicationSessions
        {
            // Entitlements are rebuilt from the SDK on every read. An application-session
            // entitlement counts if it has remotable assets itself, or if any tracked session
            // whose Id equals its SessionId has remotable content.
            get
            {
                var appSessionEntitlements = GetEntitlements();
                return appSessionEntitlements.Where(entitlement => entitlement.IsApplicationSession
                                                              && (entitlement.HasRemotableAssests
                                                              || Sessions.Where(s => s.Id == entitlement.SessionId).Any(s => s.HasRemotableContent)));
            }
        }

        public IEnumerable<ISession> MultiLaunchSessions => Sessions.Where(s => s.IsMultiLaunchMode);

        /// <summary>
        /// Builds a new list of wrappers from the SDK's entitlements on every call.
        /// </summary>
        public IList<IEntitlement> GetEntitlements()
        {
            var entitlementsList = new List<IEntitlement>();
            foreach (var entitlement in HorizonServer.GetEntitlements())
            {
                entitlementsList.Add(entitlementFactory.Create(this, entitlement));
            }
            return entitlementsList;
        }
        
        /// <summary>
        /// Get the list of entitlement folders from the broker
        /// </summary>
        /// <returns>List of all the folder names</returns>
        public IList<string> GetEntitlementFolders()
        {
            var entitlementFolders = new List<string>();
            foreach (var folders in HorizonServer.GetEntitlementFolders())
            {
                entitlementFolders.Add(folders);
            }
            return entitlementFolders;
        }
        
        /// <summary>
        /// Update an entitlement folder with the folder name and entitlement ids
        /// </summary>
        /// <param name="oldFolderName">Old folder name</param>
        /// <param name="newFolderName">New folder name</param>
        /// <param name="entitlementIds">List entitlement ids to be added in a folder</param>
        /// <returns>True if success, false otherwise</returns>
        public bool UpdateEntitlementFolder(string oldFolderName, string newFolderName, IList<string> entitlementIds)
        {
            return HorizonServer.UpdateItemFolder(oldFolderName, newFolderName, entitlementIds);
        }

        /// <summary>
        /// Indicates whether the Entitlements folders is enabled on the server.
        /// </summary>
        public bool IsEntitlementFoldersEnabled => HorizonServer.IsItemFoldersEnabled();

        /// <summary>
        /// Returns null when the SDK finds nothing, otherwise a new wrapper made by the factory.
        /// </summary>
        public IEntitlement LookupEntitlement(string idOrName)
        {
            var launchItem = HorizonServer.LookupEntitlement(idOrName);
            if (launchItem == null)
            {
                return null;
            }
            return entitlementFactory.Create(this, launchItem);
        }

        public IEntitlement LookupEntitlementwithPattern(string name, string pattern)
        {
            var launchItem = HorizonServer.LookupEntitlementwithPattern(name, pattern);
            if (launchItem == null)
            {
                return null;
            }
            return entitlementFactory.Create(this, launchItem);
        }

        /// <summary>
        /// Converts the client entitlement type to the SDK type and wraps the result. A null SDK
        /// result gives null.
        /// </summary>
        public IEntitlement RequireEntitlement(string id, string name, EntitlementType type)
        {
            var launchItem = HorizonServer.RequireEntitlement(id, name, type.ToHorizonEntitlementType());
            if (launchItem != null)
            {
                return entitlementFactory.Create(this, launchItem);
            }

            return null;
        }

        /// <summary>
        /// Exact match on Id; returns null when nothing matches.
        /// </summary>
        public ISession LookupSession(string id)
        {
            return Sessions.FirstOrDefault(session => session.Id == id);
        }

        public bool IsAnonymousAuthenticated => HorizonServer.IsAnonymousAuthenticated;
        /// <summary>
        /// When the incoming value equals the current one according to EqualsTo, the current
        /// instance is kept. Otherwise it is replaced, null included.
        /// </summary>
        public SecureString SamlArtifact
        {
            get => samlArtifact;
            set
            {
                var prev = samlArtifact;
                if (prev == null || !prev.EqualsTo(value))
                {
                    samlArtifact = value;
                }
            }
        }


        public bool IsWS1Access
        {
            get => isWS1Access;
            private set => isWS1Access = value;
        }

        public bool IsSamlAuthenticated => HorizonServer.IsSamlAuthenticated;

        /// <summary>
        /// False when no SDK object could be created.
        /// </summary>
        public bool IsLoggedIn => HorizonServer?.IsLoggedIn ?? false;

        public bool IsHideServerInfo => HorizonServer.IsHideServerInfo;

        public bool IsProcessManagerSupported => HorizonServer?.IsProcessManagerSupported ?? false;

        /// <summary>
        /// Turning this off disposes the scheduler, so later RequestEntitlementAction and
        /// RequestRefreshLaunchItemList calls are dropped. Turning it back on only changes the
        /// flag.
        /// </summary>
        public bool EnforcedLaunchEnabled
        {
            get => enforcedLaunchEnabled;
            set
            {
                if (!value)
                {
                    entitlementActionScheduler?.Dispose();
                    entitlementActionScheduler = null;
                }

                enforcedLaunchEnabled = value;
            }
        }

        public bool HasPendingLaunch => HorizonServer.HasPendingLaunch;

        public bool IsLaunchingFailed => HorizonServer.IsLaunchingFailed;

        public string WorkspaceOneHostname
        {
            get => HorizonServer.WorkspaceOneHostname;
            private set => HorizonServer.WorkspaceOneHostname = value;
        }

        /// <summary>
        /// Allowed when no parameters were given, unless signed in anonymously. A web launch, or an
        /// unattended, non-interactive or install-shortcuts-then-quit parameter, blocks it. Each
        /// null check counts as not set.
        /// </summary>
        public bool IsPreLaunchAllowed =>
            ParametricPreference?.ParametricType != ParametricType.Web &&
            ParametricPreference?.Unattended != true &&
            ParametricPreference?.NonInteractive != true &&
            ParametricPreference?.InstallShortcutsThenQuit != true &&
            !IsAnonymousAuthenticated;

        /// <summary>
        /// Policy first, then the parameter, and false when neither is set.
        /// </summary>
        public bool SingleAutoConnectEnabled => groupPolicies.SingleAutoConnect ??
            ParametricPreference?.SingleAutoConnect ?? false;

        public bool GetStuffBackConfirmed { get; set; }

        /// <summary>
        /// Calculated again by the preference object on every read.
        /// </summary>
        public ApplicationReconnectBehavior AppReconnectBehavior =>
            preference.CalculateAppReconnectBehavior(groupPolicies, ParametricPreference);

        public IApplicationResumptionMonitor ApplicationResumptionMonitor => resumptionMonitor;

        public bool IsWs1Mode => HorizonServer.IsWs1Mode;

        public bool IsTitanMode => HorizonServer?.IsTitanMode ?? false;

        public bool IsOnRampMode => HorizonServer?.IsOnRampMode ?? false;

        public bool IsExternalDeploymentMode => HorizonServer?.IsExternalDeploymentMode ?? false;

        public bool IsReauthAvailable => HorizonServer.IsReauthAvailable;

        public string SignedInUPN => HorizonServer.SignedInUser;

        public string SignedInUserName => HorizonServer.SignedInUserName;

        public bool HasDesktopSession => Sessions.Any(s => s.IsDesktop);

        public IList<string> GetFavoriteList()
        {
            return HorizonServer.GetFavoriteList();
        }

        public void SetFavoriteList(IList<string> favoriteList)
        {
            // The list is copied with ToList before it is handed to the SDK.
            HorizonServer.SetFavoriteList(favoriteList.ToList());
        }

        /// <summary>
        /// Stored as a string in the SDK's user preferences under globalPreferredProtocol. PCoIP is
        /// dropped both when reading and when writing.
        /// </summary>
        public RemoteProtocol? GlobalPreferredProtocol
        {
            get
            {
                var value = HorizonServer.GetUserPreference("globalPreferredProtocol")?.ValueToRemoteProtocol();
                // Block migration path from PCoIP defaults to next server launch
                if (value == RemoteProtocol.PCoIP)
                {
                    logger.For().Warn("Stored global app protocol preference is PCoIP which is no longer supported. It will be discarded.");
                    return null;
                }
                return value;
            }
            set
            {
                // Block any path that might result in setting a preference to unsupported PCoIP value
                if (value == RemoteProtocol.PCoIP)
                {
                    logger.For().Warn("Attempt to set global preferred protocol to PCoIP which is no longer supported. It will be discarded.");
                    return;
                }
                // Nullable ToString gives an empty string for null, so setting null stores an
                // empty value under the key.
                HorizonServer.SetUserPreference("globalPreferredProtocol", value.ToString());
            }
        }

        public string LastUsedViewType
        {
            get => HorizonServer.GetUserPreference("lastUsedViewType");
            set => HorizonServer.SetUserPreference("lastUsedViewType", value);
        }

        public string LastUsedDesktop => HorizonServer.GetUserPreference("lastUsedDesktop");

        public bool HideClientAfterLaunchSession { get; private set; }

        public bool StartFileInstallation(IList<string> ids) => HorizonServer.StartFileInstallation(ids);

        /// <summary>
        /// Auto sign-out happens when policy forces private mode or the server preference asks for
        /// it, but never for WS1 access.
        /// </summary>
        private bool AutoSignOutWhenDisconnecting =>
            (groupPolicies.ForcePrivateMode == true || ServerPreference.AutoSignOutWhenDisconnecting) && !IsWS1Access;

        /// <summary>
        /// Tears down connection state and asks the SDK to disconnect, signing out when the caller
        /// asks or auto sign-out applies.
        /// </summary>
        public bool Disconnect(bool signOut = false)
        {
            logger.For().Info("The server {uri} is disconnecting...", Uri);
            // Set first so SessionEnded events caused by this disconnect skip the
            // all-sessions-ended handling.
            isDisconnecting = true;            

            RemoveEventHandlers(horizonServer);

            // A new ServerConnection discards the user, domain and flags from this connection; the
            // scheduler is stopped and its queue emptied.
            connection = new ServerConnection();
            entitlementActionScheduler?.Stop();
            entitlementActionScheduler?.CancelAll();
            ParametricPreference?.ClearSensitiveInfo();
            ServerPreference.LastRefreshToken = null;
            // Saved only if the server is already in the saved list, so disconnecting never adds a
            // new saved server.
            if (preference.FindServer(Uri) != null)
            {
                preference.SaveServer(ServerPreference);
            }

            shortcutsEmitter = null;

            // Uses the field, so no SDK object is created just to disconnect; returns false when
            // none exists.
            return horizonServer?.Disconnect(AutoSignOutWhenDisconnecting || signOut) ?? false;
        }

        /// <summary>
        /// Remotes a client session 'stolen' event e.g. client user may confirm that they want to proceed.
        /// </summary>
        public void GetStuffBack()
        {
            // Records the user's confirmation, then asks the SDK to unlock SSO.
            GetStuffBackConfirmed = true;

            HorizonServer.UnlockSSO();
        }

        /// <summary>
        /// Fills in the launch settings on the entitlement. Applications use global app and farm
        /// preferences; desktops use the per-desktop preference. In both cases policy wins over
        /// parameters, and parameters win over stored values.
        /// </summary>
        private void PrepareLaunch(IEntitlement entitlement, IParametricPreference parametricPreference)
        {
            if (entitlement.IsApplication || entitlement.IsApplicationSession)
            {
                var supportedProtocol = entitlement.SupportedProtocols;
                var appPreferredProtocol = serverPreference.AppPreferredProtocol;

                // The broker negotiation returns the remote protocol supported values above.
                // If the stored protocol preference is PCoIP, then it is no longer supported, toss out so the value will go
                // back to whatever the server defaults to.
                if (appPreferredProtocol == RemoteProtocol.PCoIP)
                {
                    logger.For().Warn("Stored app protocol preference is PCoIP which is no longer supported. It will be discarded.");
                    appPreferredProtocol = null;
                }

                // An empty supported list is only logged, and the fallback below then chooses the
                // protocol.
                if (supportedProtocol.Count == 0)
                {
                    logger.For().Warn("Entitlement '{EntitlementId}' has no supported protocols after broker negotiation. " +
                                      "The server may only support PCoIP which is no longer supported by this client.", entitlement.Id);
                }

                // Ordering of protocol choice depends on a number of settings and choices.
                var supportedProtocolSetting = supportedProtocol.GetSupportedProtocol(parametricPreference?.AppProtocol, appPreferredProtocol);
                // Three passes through GetSupportedProtocol: the parameter's app protocol against
                // the stored app preference, then that result against GlobalPreferredProtocol,
                // then the result alone. If that gives null, the entitlement default is used, with
                // None mapped to AUTO.
                supportedProtocolSetting = supportedProtocol.GetSupportedProtocol(supportedProtocolSetting, GlobalPreferredProtocol);
                entitlement.Protocol = supportedProtocol.GetSupportedProtocol(supportedProtocolSetting)
                    ?? (entitlement.DefaultProtocol == RemoteProtocol.None ? RemoteProtocol.AUTO : entitlement.DefaultProtocol);

                // Application launches always use the monitors chosen in the global app
                // preference, and the size is the combined size of those monitors.
                entitlement.DesktopLayout = DesktopLayout.SelectedMonitors;
                entitlement.DesktopSize = monitorService.CalcDisplaySize(preference.AppSelectedMonitors).ToDesktopSize();
                entitlement.Monitors = monitorService.ValidateMonitors(preference.AppSelectedMonitors);

                var farm = serverPreference.GetFarm(entitlement.OriginId);

                // server allow user to change `session share mode` setting only
                if (entitlement.MultiLaunchChangeAllowed)
                {
                    bool? multiSessionEnabled = farm?.GetMultiSessionEnabled(entitlement.Id);
                    if (multiSessionEnabled != null)
                    {
                        entitlement.IsMultiLaunchMode = multiSessionEnabled.Value;
                    }
                }

                // Policy first, then the parameter, then the farm setting, for both the startup
                // and the insert flag.
                entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup ??
                                                         parametricPreference?.AutoConnectUsbOnStartup ??
                                                         farm.AutoConnectUsbOnStartup;

                entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert ??
                                                         parametricPreference?.AutoConnectUsbOnInsert ??
                                                         farm.AutoConnectUsbOnInsert;

                // A saved device list is passed only when the LocalAutoConnectUsb feature is on,
                // neither policy nor parameter is set, and the farm flag is false. For example,
                // null, null and false passes the farm's list, while a farm flag of true sends
                // null.
                if (groupPolicies.IsFeatureDisabled(Features.LocalAutoConnectUsb) ||
                    !(
                        groupPolicies.AutoConnectUsbOnStartup == null &&
                        parametricPreference?.AutoConnectUsbOnStartup == null &&
                        !farm.AutoConnectUsbOnStartup
                    )
                )
                {
                    entitlement.SetAutoConnectUsbDevicesOnStartup(null);
                }
                else
                {
                    entitlement.SetAutoConnectUsbDevicesOnStartup(farm.AutoConnectUsbDevicesOnStartup);
                }

                if (groupPolicies.IsFeatureDisabled(Features.LocalAutoConnectUsb) ||
                    !(
                        groupPolicies.AutoConnectUsbOnInsert == null &&
                        parametricPreference?.AutoConnectUsbOnInsert == null &&
                        !farm.AutoConnectUsbOnInsert
                    )
                )
                {
                    entitlement.SetAutoConnectUsbDevicesOnInsert(null);
                }
                else
                {
                    entitlement.SetAutoConnectUsbDevicesOnInsert(farm.AutoConnectUsbDevicesOnInsert);
                }
            }
            else
            {
                // Desktops read everything from the per-desktop saved preference for this
                // entitlement id.
                var sessionPreference = serverPreference.GetDesktop(entitlement.Id);
                var storedDesktopProtocol = sessionPreference.Protocol;
                if (storedDesktopProtocol == RemoteProtocol.PCoIP)
                {
                    logger.For().Warn("Stored desktop protocol preference for entitlement '{EntitlementId}' is PCoIP which is no longer supported. It will be discarded.", entitlement.Id);
                    storedDesktopProtocol = null;
                }

                if (entitlement.SupportedProtocols.Count == 0)
                {
                    logger.For().Warn("Entitlement '{EntitlementId}' has no supported protocols after broker negotiation. " +
                                      "The server may only support PCoIP which is no longer supported by this client.", entitlement.Id);
                }

                // Ordering of protocol choice depends on a number of settings and choices.
                var desktopLayoutValue = groupPolicies.DesktopLayout ?? parametricPreference?.DesktopLayout ?? sessionPreference.DesktopLayout;
                // A collaboration desktop cannot use the SelectedMonitors layout, so it is
                // switched to FullScreenSingleMonitor.
                if (entitlement.IsCollaboration && desktopLayoutValue == DesktopLayout.SelectedMonitors)
                {
                    desktopLayoutValue = DesktopLayout.FullScreenSingleMonitor;
                }

                var monitorValue = parametricPreference?.Monitors ?? sessionPreference.SelectedMonitors;
                // The desktop protocol comes from the parameter, then the stored value (PCoIP
                // already discarded), then the entitlement default. The supported list is not
                // consulted here, unlike for applications.
                entitlement.Protocol = parametricPreference?.DesktopProtocol ?? storedDesktopProtocol ?? entitlement.DefaultProtocol;

                entitlement.DesktopLayout = desktopLayoutValue;
                entitlement.Monitors = monitorService.ValidateMonitors(monitorValue);
                entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup ??
                                                         parametricPreference?.AutoConnectUsbOnStartup ??
                                                         sessionPreference.AutoConnectUsbOnStartup;
                entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert ??
                                                        parametricPreference?.AutoConnectUsbOnInsert ??
                                                        sessionPreference.AutoConnectUsbOnInsert;

                // Same device-list rule as for applications, using the desktop preference in place
                // of the farm.
                if (groupPolicies.IsFeatureDisabled(Features.LocalAutoConnectUsb) ||
                    !(
                        groupPolicies.AutoConnectUsbOnStartup == null &&
                        parametricPreference?.AutoConnectUsbOnStartup == null &&
                        !sessionPreference.AutoConnectUsbOnStartup
                    )
                )
                {
                    entitlement.SetAutoConnectUsbDevicesOnStartup(null);
                }
                else
                {
                    entitlement.SetAutoConnectUsbDevicesOnStartup(sessionPreference.AutoConnectUsbDevicesOnStartup);
                }

                if (groupPolicies.IsFeatureDisabled(Features.LocalAutoConnectUsb) ||
                    !(
                        groupPolicies.AutoConnectUsbOnInsert == null &&
                        parametricPreference?.AutoConnectUsbOnInsert == null &&
                        !sessionPreference.AutoConnectUsbOnInsert
                    )
                )
                {
                    entitlement.SetAutoConnectUsbDevicesOnInsert(null);
                }
                else
                {
                    entitlement.SetAutoConnectUsbDevicesOnInsert(sessionPreference.AutoConnectUsbDevicesOnInsert);
                }

                // A locked screen size fixes the remote resolution and bounds the window on the
                // last-used monitor. DPI then comes from the stored preference.
                if (groupPolicies.LockedScreenSize.HasValue)
                {
                    var maxDesktopSize = new DesktopSize(groupPolicies.LockedScreenSize.Value.Width, groupPolicies.LockedScreenSize.Value.Height);
                    entitlement.DesktopSize = monitorService.GetWindowedDisplaySize(sessionPreference.LastMonitorIndex, maxDesktopSize);
                    entitlement.RemoteResolution = maxDesktopSize;
                    entitlement.RemoteSystemDPI = sessionPreference.RemoteSystemDPI;
                }
                else
                {
                    // Without a lock, an AllowResolutionDpiSync policy of true uses the
                    // entitlement's preferred resolution and DPI. Otherwise the stored resolution
                    // and DPI apply.
                    if (groupPolicies.AllowResolutionDpiSync == true)
                     {
                         entitlement.RemoteResolution = entitlement.PreferredRemoteResolution;
                         entitlement.RemoteSystemDPI = entitlement.PreferredRemoteSystemDPI;
                    }
                    else
                    {
                        entitlement.RemoteResolution = new DesktopSize(sessionPreference.ResolutionWidth, sessionPreference.ResolutionHeight);
                        entitlement.RemoteSystemDPI = sessionPreference.RemoteSystemDPI;
                    }
                }
                 
                // Desktop display size is unique to pools, not used in app launch
                if (!groupPolicies.LockedScreenSize.HasValue)
                {
                    // The window size comes from the parameter, else from the saved custom width
                    // and height. CalcDesktopDisplaySize uses it only for the Windowed layout.
                    var windowSize = parametricPreference?.DesktopSize ?? new DesktopSize(sessionPreference.CustomWidth, sessionPreference.CustomHeight);
                    entitlement.DesktopSize = CalcDesktopDisplaySize(sessionPreference.LastMonitorIndex, desktopLayoutValue, windowSize,
                                                                                 monitorValue);
                }
            }
        }

        /// <summary>
        /// Prepares and starts a launch. It returns false for a null entitlement, and also when an
        /// SSO unlock is started, in which case the launch is requeued instead.
        /// </summary>
        public bool RequestLaunch(IEntitlement entitlement, IParametricPreference parametricPreference)
        {
            if (entitlement == null)
            {
                logger.For().Warn("The entitlement is null");
                return false;
            }

            logger.For().Debug("Launching {Entitlement}", entitlement.Name);

            // The policy decides when set. Otherwise the client hides if the launch parameters ask
            // for it (or the connect parameters when no launch parameters were passed), or if the
            // user preference does. For example, a null policy, null launch parameters and connect
            // parameters set to true gives true.
            HideClientAfterLaunchSession = groupPolicies.HideClientAfterLaunchSession
                ?? ((parametricPreference ?? ParametricPreference)?.HideClientAfterLaunchSession == true
                    || preference.HideClientAfterLaunchSession);

            if (HideClientAfterLaunchSession)
            {
                logger.For().Trace(
                    "Hide client after launch session: GPO={0}, parametric preference for launching={1}, parametric preference for server ={2}, user preference={3}.",
                    groupPolicies.HideClientAfterLaunchSession, parametricPreference?.HideClientAfterLaunchSession, ParametricPreference?.HideClientAfterLaunchSession, preference.HideClientAfterLaunchSession);
            }

            PrepareLaunch(entitlement, parametricPreference);
            // The SAML artifact is passed as plain text and the SecureString is cleared right
            // after, so it applies to this one launch.
            HorizonServer.SamlArtifact = SamlArtifact?.ToPlainString();
            SamlArtifact?.Clear();
            // If an SSO unlock was started, the launch cannot go ahead yet. An unlocking event is
            // published, the same launch is requeued at high priority with its parameters, and
            // false is returned.
            if (HorizonServer.UnlockSSO())
            {
                // Notify Server already unlocking
                eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(this);

                // Queue up another retry
                RequestEntitlementAction(new EntitlementLaunchRequest(serverService)
                {
                    Entitlement = entitlement.Id,
                    HighPriority = true,
                    ParametricPreference = parametricPreference
                });

                return false;
            }
            // Clear sensitive info from parameters that are not applied by the server
            parametricPreference?.ClearSensitiveInfo();
            return Launch(entitlement);
        }

        public bool Launch(IEntitlement entitlement)
        {
            logger.For().Debug("Start launching {Entitlement} with {Protocol}.", entitlement.Name, entitlement.Protocol.ToString());
            // Raw extracts the underlying SDK entitlement from the wrapper.
            return HorizonServer.Launch(entitlement.Raw<IHorizonEntitlement>());
        }

        public bool RequestPreLaunch(IEntitlement entitlement)
        {
            // Prelaunch uses only stored preferences and policy, because no parameters are passed.
            PrepareLaunch(entitlement, null);
            return HorizonServer.PreLaunch(entitlement.Raw<IHorizonEntitlement>());
        }

        /// <summary>
        /// canExitClient is passed to the service. Internal cancellations such as
        /// RequestEntitlementAction and CancelLogin pass false.
        /// </summary>
        public void CancelLaunchItemConnect(bool canExitClient = true)
        {
            HorizonServer.CancelLaunchItemConnect();
            serverService.EntitlementLaunchCancelled(this, canExitClient);
        }

        public void RetryLaunch()
        {
            HorizonServer.RetryLaunch();
        }

        /// <summary>
        /// Maps a layout to a display size. SelectedMonitors and any layout not listed fall to the
        /// default, which uses the combined size of the selected monitors. FullScreenSingleMonitor
        /// uses the bounds of the given monitor or the primary one.
        /// </summary>
        private DesktopSize CalcDesktopDisplaySize(int monitorIndex, DesktopLayout desktopLayout, DesktopSize desktopSize,
            IList<int> selectedMonitors)
        {
            DesktopSize size;
            switch (desktopLayout)
            {
                case DesktopLayout.FullScreenSmallMonitor:
                    size = monitorService.GetSmallDisplaySize(monitorIndex);
                    break;

                case DesktopLayout.FullScreenLargeMonitor:
                    size = monitorService.GetLargeDisplaySize(monitorIndex);
                    break;

                case DesktopLayout.Windowed:
                    size = monitorService.GetWindowedDisplaySize(monitorIndex, desktopSize);
                    break;

                case DesktopLayout.FullScreenSingleMonitor:
                    size = monitorService.AtOrPrimary(monitorIndex).Bounds.ToDesktopSize();
                    break;

                default:
                    size = monitorService.CalcDisplaySize(selectedMonitors).ToDesktopSize();
                    break;

            }
            return size;
        }

        public bool ResetDesktop(string entitlementId)
        {
            return HorizonServer.ResetDesktop(entitlementId);
        }

        public bool RestartDesktop(string entitlementId)
        {
            return HorizonServer.RestartDesktop(entitlementId);
        }

        public bool LogoffDesktop(string entitlementId)
        {
            return HorizonServer.LogoffDesktop(entitlementId);
        }
        
        public bool LogoffDesktopAndReconnect(string entitlementId)
        {
            return HorizonServer.LogoffDesktopAndReconnect(entitlementId);
        }

        public void AuthenticationCanceled()
        {
            HorizonServer.AuthenticationCanceled();
        }

        public bool ContinueAuthentication()
        {
            return HorizonServer.ContinueAuthentication();
        }

        public bool SubmitKioskWindowsPassword(string user, SecureString password, string domain)
        {
            // Parameter secrets are cleared before the kiosk credentials are submitted.
            ParametricPreference?.ClearSensitiveInfo();
            return HorizonServer.SubmitKioskWindowsPassword(user, password, domain);
        }

        public bool SubmitWindowsPassword(string user, SecureString password, string domain)
        {
            // User and domain are recorded before submitting so the LoggedIn handler can save them
            // as the last user and domain.
            ServerConnection.UserName = user;
            ServerConnection.DomainName = domain;
            ParametricPreference?.ClearSensitiveInfo();
            return HorizonServer.SubmitWindowsPassword(user, password, domain);
        }

        public bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirm)
        {
            return HorizonServer.SubmitWindowsPasswordChange(user, oldPassword, newPassword, confirm);
        }

        public bool SubmitSecurIdPasscode(string user, SecureString passcode)
        {
            // The RSA user is recorded so AuthenticationRequired and LoggedIn can save it.
            ServerConnection.RsaUserName = user;
            return HorizonServer.SubmitSecurIdPasscode(user, passcode);
        }

        public bool SubmitSecurIdNextTokencode(SecureString nextTokencode)
        {
            return HorizonServer.SubmitSecurIdNextTokencode(nextTokencode);
        }

        public bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin)
        {
            return HorizonServer.SubmitSecurIdPinChange(newPin, confirmPin);
        }

        public bool SubmitAnonymousLogin(string user)
        {
            return HorizonServer.SubmitAnonymousLogin(user);
        }

        public bool SubmitSmartCardAuth(SecureString pin, string usernameHint)
        {
            return HorizonServer.SubmitSmartCardAuth(pin, usernameHint);
        }

        public bool RequestAuthUrl(string redirectUrl, string tenantDomain)
        {
            return HorizonServer.RequestAuthUrl(redirectUrl, tenantDomain);
        }

        public bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version)
        {
            // The tenant domain is recorded so LoggedIn can save it as the last domain.
            ServerConnection.DomainName = tenantDomain;
            return HorizonServer.SubmitOAuthCode(code, tenantDomain, redirectUri, version);
        }

        public bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain)
        {
            ServerConnection.DomainName = tenantDomain;
            return HorizonServer.SubmitOAuthRefreshToken(token, tenantDomain);
        }

        public void RevokeOta(SecureString ota)
        {
            // Only a non-empty OTA is revoked. The log shows it masked, and the SecureString is
            // cleared afterwards.
            if (ota?.Length > 0)
            {
                HorizonServer?.RevokeOta(ota);
                logger.For().Trace("The OTA {Ota} is revoked.", ota.ToPlainString().MaskMiddle());
                ota.Clear();
            }
        }

        public void RequestEntitlementAction(IEntitlementAction request)
        {
            // A new launch request first cancels the failed earlier launch, without allowing the
            // client to exit.
            if (request is EntitlementLaunchRequest && IsLaunchingFailed)
            {
                CancelLaunchItemConnect(false);
            }

            logger.For()
                .Info("Request action {Action} for '{Entitlement}' on '{ServerUri}'", request.GetType().Name,
                    request.Entitlement, Uri);
            // Dropped silently when the scheduler is null.
            entitlementActionScheduler?.RequestAction(request);
        }

        public void CancelEntitlementActions()
        {
            logger.For().Debug("Cancel all entitlement actions on '{ServerUri}'.", Uri);
            entitlementActionScheduler?.CancelAll();
        }

        public void ProcessEntitlementRequest()
        {
            logger.For().Debug("Process entitlement request on '{ServerUri}'.", Uri);
            entitlementActionScheduler?.Process();
        }

        public bool IsAutoConnectTo(string id)
        {
            return HorizonServer.IsAutoConnectTo(id);
        }

        public void SetAutoConnect(string id, bool autoConnect)
        {
            HorizonServer.SetAutoConnectTo(id, autoConnect);
        }

        public bool IsShortcutsConfigured()
        {
            return HorizonServer.IsShortcutsConfigured();
        }

        public void InstallShortcuts()
        {
            HorizonServer.InstallShortcutsAsync(new HorizonShortcuts(serverPreference.Shortcuts));
        }

        public void UninstallShortcuts()
        {
            logger.LogDebug($"Uninstall shortcuts for server {Uri}");
            HorizonServer.UninstallShortcuts(new HorizonShortcuts(serverPreference.Shortcuts));
        }
        
        public void UninstallShortcutsAsync()
        {
            logger.LogDebug($"Uninstall shortcuts async for server {Uri}");
            HorizonServer.UninstallShortcutsAsync(new HorizonShortcuts(serverPreference.Shortcuts));
        }

        public void UserConfirmedShortcutsInstall(bool allowed)
        {
            // Records the answer and turns off further prompting, but does not save the preference
            // here. Shortcuts are installed right away only when allowed.
            ServerPreference.InstallShortcutEnabled = allowed;
            ServerPreference.InstallShortcutPrompt = false;
            if (allowed)
            {
                InstallShortcuts();
            }
        }

        /// <summary>
        /// Builds the SDK's map keyed by application id, where each entry maps extension names to
        /// display names. It is the reverse of SaveHorizonAppExtensionsToPref.
        /// </summary>
        private HorizonAppExtensions ConvertToHorizonAppExtensionsForSDK(IFileRedirection fr)
        {
            HorizonAppExtensions appExtensions = new HorizonAppExtensions();
            foreach (IAppExtensionInfo appExtensionInfo in fr?.AppExtensionInfos)
            {

                HorizonAppExtension horizonAppExtension = new HorizonAppExtension();
                horizonAppExtension.ApplicationId = appExtensionInfo.AppId;
                horizonAppExtension.ApplicationName = appExtensionInfo.AppName;

                foreach (IAppExtension ext in appExtensionInfo.Extensions)
                {
                    horizonAppExtension.Extensions.Add(ext.Name, ext.DisplayName);
                }
                appExtensions.Add(horizonAppExtension.ApplicationId, horizonAppExtension);
            }
            return appExtensions;
        }

        private void SaveHorizonAppExtensionsToPref(HorizonAppExtensions appExtensions) {
            // Rebuilds the client's file-redirection model from the SDK map. It is persisted only
            // when this server is already saved; otherwise it lives in memory only.
            List<IAppExtensionInfo> appExtensionInfos = new List<IAppExtensionInfo>();
            foreach (KeyValuePair<string, HorizonAppExtension> entry in appExtensions)
            {
                HorizonAppExtension horizonAppExtension = entry.Value;
                List<IAppExtension> exts = new List<IAppExtension>();
                foreach (KeyValuePair<string, string> ext in horizonAppExtension.Extensions)
                {
                    exts.Add(new AppExtension(ext.Key, ext.Value));
                }
                appExtensionInfos.Add(new AppExtensionInfo(horizonAppExtension.ApplicationId, horizonAppExtension.ApplicationName, exts));
            }
            
            IFileRedirection fr = new FileRedirection(appExtensionInfos);
            serverPreference.FileRedirection = fr;
            if (preference.FindServer(Uri) != null)
            {
                preference.SaveServer(serverPreference);
            }
        }

        public void RegisterAppAssociations()
        {
            // Registration needs sharing and file redirection not disabled by policy, file
            // redirection enabled for this server, and a connection that is not unattended. The
            // async variant below uses the same checks.
            if (groupPolicies.DisableSharing != true)
            {
                if (groupPolicies.DisableFileRedirection != true && serverPreference.IsFileRedirEnabled)
                {
                    // Do not register file types/url with unattended clients.
                    if (ParametricPreference?.Unattended != true)
                    {
                        logger.LogDebug($"Register AppAssociations for server {Uri}");
                        HorizonServer.RegisterAppAssociations(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
                    }
                }
            }
        }

        public void RegisterAppAssociationsAsync()
        {
            if (groupPolicies.DisableSharing != true)
            {
                if (groupPolicies.DisableFileRedirection != true && serverPreference.IsFileRedirEnabled)
                {
                    // Do not register file types/url with unattended clients.
                    if (ParametricPreference?.Unattended != true)
                    {
                        logger.LogDebug($"Register AppAssociations async for server {Uri}");
                        HorizonServer.RegisterAppAssociationsAsync(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
                    }
                }
            }

        }

        public void UnregisterAppAssociations()
        {
            // Unregistering runs only when the saved list has at least one application.
            if (serverPreference.FileRedirection.AppExtensionInfos.Any())
            {
                logger.LogDebug($"Unregister AppAssociations for server {Uri}");
                HorizonServer.UnregisterAppAssociations(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
            }
        }
        public void UnregisterAppAssociationsAsync()
        {
            if (serverPreference.FileRedirection.AppExtensionInfos.Any())
            {
                logger.LogDebug($"Unregister AppAssociations async for server {Uri}");
                HorizonServer.UnregisterAppAssociationsAsync(ConvertToHorizonAppExtensionsForSDK(serverPreference.FileRedirection));
            }
        }

        public void RequestRefreshLaunchItemList(bool forcibly)
        {
            // Queues a refresh action, dropped if there is no scheduler, and publishes
            // EntitlementRefreshEvent either way.
            entitlementActionScheduler?.RequestAction(new EntitlementRefreshRequest(forcibly));
            eventAggregator.GetEvent<EntitlementRefreshEvent>().Publish(this);
        }

        public void RefreshLaunchItemList()
        {
            HorizonServer.RefreshLaunchItemList();
        }

        public event Action RemoteApplicationsLoaded;

        public event Action<ISession> SessionEnded;

        public void RequestRemoteApplications()
        {
            HorizonServer.RefreshRemoteApplications();
        }

        public void ResetAllApplicationSessions()
        {
            // Stops any pending resumption and forces a launch-item refresh before resetting.
            resumptionMonitor?.CacnelAppResumption();

            // In order to kick start a session, re-start the remote broker applications by refreshing the launch items.
            RequestRefreshLaunchItemList(true);

            resetApplicationEmitter ??= new ResetApplicationSessionEmitter(eventAggregator);
            // The refresh above is still requested when a reset is already running; only the
            // second reset is skipped.
            if (resetApplicationEmitter.IsInProcess)
            {
                return;
            }

            // Emitter will delete all loaded apps once they are all abort.
            resetApplicationEmitter.IsInProcess = true;
            resetApplicationEmitter.ResetApplicationSessions();
        }

        public void ResetAppSession(string id)
        {
            HorizonServer.ResetAppSession(id);
        }

        public bool ShouldShowResumptionPrompt()
        {
            return resumptionMonitor?.ShouldShowResumptionPrompt() ?? false;
        }

        /// <summary>
        /// Cancel the attempted login, if it's re-authentication, cancel all works beside proceed
        /// the disconnection procedure, otherwise, it's equal to disconnection directly, need close the 
        /// display client, only login dialog can cancel the progressive login
        /// </summary>
        public void CancelLogin(bool? isReAuthentication)
        {
            // The SDK is always told first that authentication was cancelled.
            AuthenticationCanceled();

            if (isReAuthentication != true)
            {
                Disconnect();
                return;
            }

            // For a cancelled re-authentication the server stays connected: queued actions are
            // cancelled with validRemove, the pending launch and SSO unlock are cancelled, and
            // listeners are told.
            entitlementActionScheduler?.CancelAll(validRemove: true);
            logger.For().Debug("The entitlement actions are also canceled because of the re-auth is canceled.");
            CancelLaunchItemConnect(false);
            HorizonServer.CancelUnlockSSO();
            eventAggregator.GetEvent<ServerReAuthCanceledEvent>().Publish(this);
            serverService.Cancelled();
        }

        public void ProceedToConnection(ISecondaryConnection secondaryConnection)
        {
            serverService.Connecting(this);
            // A null secondary connection, or Proceed returning false, disconnects this server.
            if (secondaryConnection?.Proceed() is not true)
            {
                Disconnect();
            }
        }

        public void UnlockDesktop(string session, string ticket, SecureString secret)
        {
            horizonServer?.UnlockDesktop(session, ticket, secret);
        }

        public bool InitiateSamlUnlock(string session, SecureString ticket)
        {
            // An empty or null ticket is refused with false before any SDK call.
            if(ticket is null || ticket.Length == 0)
            {
                 logger.For().Warn("The ticket for initiating TrueSSO SAML unlock is empty.");
                return false;
            }
            // The ticket is passed as plain text, and false is returned when no SDK object exists.
            return horizonServer?.InitiateSamlUnlock(session, ticket.ToPlainString()) ?? false;
        }

        public void AddShadowSession(string sessionId)
        {
            // The list is created on first use, and duplicate ids are ignored.
            if (shadowSessions == null)
            {
                shadowSessions = [];
            }

            if (!shadowSessions.Contains(sessionId))
            {
                shadowSessions.Add(sessionId);
            }
            HorizonServer.CollaborationSessions = shadowSessions;
        }

        public void RemoveShadowSession(string sessionId)
        {
            // If the list was never created it stays null, and null is what the SDK receives.
            shadowSessions?.Remove(sessionId);
            HorizonServer.CollaborationSessions = shadowSessions;
        }

        public bool ContainsShadowSession(string sessionId)
        {
            return shadowSessions?.Contains(sessionId) ?? false;
        }

        public void RequestGetAuthStatus()
        {
            horizonServer.RequestGetAuthStatus();
        }

        public IList<IInstallationFileInfo> GetInstallationFileInfo()
        {
            IList<IInstallationFileInfo> infos = [];
            // Reads the field directly, so the SDK object must already exist. A null SDK result
            // gives an empty list.
            var sdkInfos = horizonServer.GetInstallationFileInfo();
            if (sdkInfos != null)
            {
                foreach (var info in sdkInfos)
                {
                    infos.Add(installationFileInfoFactory.Create(info));
                }
            }

            return infos;
        }

        private void OnTunnelNetwworkInterrupted(string error)
        {
            // The tunnel handlers forward the SDK error text to the service unchanged.
            serverService.TunnelNetwworkInterrupted(this, error);
        }

        private void OnTunnelSocketError(string error)
        {
            serverService.TunnelSocketError(this, error);
        }

        private void OnTunnelDisconnectAndLogOff(string error)
        {
            serverService.TunnelDisconnectAndLogOff(this, error);
        }
    }
}
