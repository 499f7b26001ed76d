/*
 * Represents one broker connection and adapts a lazily created SDK server object to the client's
 * settings and UI services. Connect stores the parametric preference, lets the server service hand
 * the connection off, then pushes settings into the SDK object and starts the connection. Where a
 * setting exists at several levels, group policy takes precedence over the parametric preference,
 * and that takes precedence over the user preference. CreateHorizonServer subscribes to every SDK
 * event. Most handlers pass the event on to the server service or the event aggregator, with this
 * instance attached. Authentication, login and logout handlers also update shared state:
 * ServerConnection, the Sessions list, the resumption monitor and the event subscription tokens.
 * For desktop launches, PrepareLaunch records a layout and a monitor list for each entitlement,
 * and OnSessionCreated applies them to the matching session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using Avalonia;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Emitters;
using Horizon.Client.Models.Requests;
using Horizon.Client.Platforms.Windows.Helpers;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Ioc;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Models;

/// <summary>
/// Each instance is bound to the Uri it was created with and never changes it. Most members read
/// from or write to the lazily created SDK server, so touching them brings that object into
/// existence.
/// </summary>
public class Server : IServer
{
  /// <summary>
  /// Used to marshal the biometric prompt result back before credentials are submitted.
  /// </summary>
  private readonly IApplication app;
  private readonly IClientService clientService;
  private readonly IClientApplicationStartupMode startupMode;
  private readonly IContainerProvider container;
  private readonly IEventAggregator eventAggregator;
  private readonly IGroupPolicies groupPolicies;
  private readonly IHorizonClient client;
  private readonly ILogger logger;
  private readonly IMonitorService monitorService;
  private readonly IPreference preference;
  private readonly IServerService serverService;
  private readonly IServerPreference serverPreference;
  /// <summary>
  /// Created on the first access to HorizonServer, not in the constructor. IsLoggedIn and
  /// Disconnect check IsValueCreated so that they do not force creation. CreateHorizonServer reads
  /// ParametricPreference.Mid, so the mid query value only reaches the SDK address if
  /// ParametricPreference is already set when the value is first built.
  /// </summary>
  private readonly Lazy<IHorizonServer> horizonServer;
  private readonly ISavePasswordService savePasswordService;
  /// <summary>
  /// Keeps WarnClientVersionRestricted to one call per connection. The Loaded handler sets it and
  /// Disconnect clears it.
  /// </summary>
  private bool clientVersionRestrictionWarned;
  /// <summary>
  /// Set by LoggedIn and cleared by Connect and LoggedOut. The LoggingOut handler uses it to decide
  /// whether the UI is told about the logout or only the connection state is refreshed.
  /// </summary>
  private bool loggedInThisConnection;
  /// <summary>
  /// Built by the constructor through a container factory. It becomes null for good once
  /// EnforcedLaunchEnabled is set to false, which is why every use is null-conditional.
  /// </summary>
  private IEntitlementActionScheduler? entitlementActionScheduler;
  /// <summary>
  /// Created after the first login of a connection that is neither unattended nor in Workspace ONE
  /// mode. Disconnect sets it back to null so that the next login builds a fresh one.
  /// </summary>
  private IShortcutsInstallEmitter? shortcutsEmitter;
  /// <summary>
  /// Built on the first ResetAllApplicationSessions call and reused after that. Its IsInProcess
  /// flag blocks a second reset while one is running.
  /// </summary>
  private ResetApplicationSessionEmitter? resetApplicationEmitter;
  private bool brokerSessionTimedOutWithForeverSessionExisting;
  /// <summary>
  /// Exists only between LoggedIn and LoggedOut on attended connections. DeleteResumptionMonitor
  /// disposes it and clears it.
  /// </summary>
  private IApplicationResumptionMonitor? resumptionMonitor;
  /// <summary>
  /// Stays null until the first AddShadowSession call. Every change is pushed to
  /// HorizonServer.CollaborationSessions as the same list instance.
  /// </summary>
  private List<string>? shadowSessions;
  /// <summary>
  /// Consumed by RequestLaunch, which hands it to the SDK as plain text and then clears it.
  /// </summary>
  private SecureString? samlArtifact;
  /// <summary>
  /// Captured in the LoggedIn handler. SignedInUPN and SignedInUserName return the cached value
  /// first and fall back to the live SDK value only while it is null.
  /// </summary>
  private string? cachedSignedInUPN;
  private string? cachedSignedInUserName;
  /// <summary>
  /// LoggedIn adds two tokens to this list on attended connections. LoggedOut disposes all of them
  /// and clears the list, because the subscriptions keep their handlers alive strongly.
  /// </summary>
  private List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

  public IHorizonServer HorizonServer
  {
    get
    {
      // Reading this property creates the SDK server if it does not exist yet, which also wires
      // all of its events.
      return horizonServer.Value;
    }
  }

  public string Name
  {
    get
    {
      // Taken from the stored preference's URI, not from Uri. When the feature lookup in the
      // constructor matched a secondary URI, this names the primary server. Authority is the host,
      // plus the port only when the port is not the scheme's default.
      return ServerPreference.Uri.Authority;
    }
  }

  /// <summary>
  /// The address this instance was created with. It may be a secondary URI while ServerPreference
  /// belongs to the primary entry.
  /// </summary>
  public Uri Uri { get; }

  public string? RawInputUrl { get; set; }

  /// <summary>
  /// Consumed by the LoggedIn handler, which records Uri as preference.AutoConnectServer and then
  /// resets this flag. It therefore takes effect only after a successful login.
  /// </summary>
  public bool PendingAutoConnect { get; set; } = false;

  /// <summary>
  /// Filled by OnSessionCreated and trimmed by the SessionEnded handler. The session filters below
  /// all derive from it.
  /// </summary>
  public List<ISession> Sessions { get; } = [];

  // Launch layouts and monitors of pending launches, applied to the newly created ISession in OnSessionCreated.
  private readonly Dictionary<string, HorizonDesktopLayout?> pendingLaunchLayouts = new Dictionary<string, HorizonDesktopLayout?>();

  /// <summary>
  /// Unlike pendingLaunchLayouts, PrepareLaunch writes an entry here for every desktop launch, even
  /// when the list is empty.
  /// </summary>
  private readonly Dictionary<string, IList<int>?> pendingLaunchMonitors = new Dictionary<string, IList<int>?>();

  /// <summary>
  /// Collects the user, domain and RSA names that were submitted during authentication so that
  /// LoggedIn can remember them. Disconnect replaces it with a new instance.
  /// </summary>
  public ServerConnection ServerConnection { get; private set; } = new ServerConnection();

  public HorizonCertificateState ServerTrustState
  {
    get
    {
      return HorizonServer.Certificate.State;
    }
  }

  public IServerPreference ServerPreference
  {
    get
    {
      return serverPreference;
    }
  }

  public IPreference Preference
  {
    get
    {
      return preference;
    }
  }

  /// <summary>
  /// Replaced on each Connect call. When it is null, the connection is treated as a User-type
  /// connection in the log and in the precedence chains.
  /// </summary>
  public IParametricPreference? ParametricPreference { get; private set; }

  public IParametricPreference? RememberedLockPreference { get; set; }

  /// <summary>
  /// Reading this forces the SDK server to be created.
  /// </summary>
  public X509Certificate2Collection? PeerCertificates { get => HorizonServer.Certificate.Chain; }

  /// <summary>
  /// Resolves the entitlement action scheduler with this instance. It then chooses the stored
  /// preference: unless the HideSecondaryServer feature is disabled, it first looks for an entry
  /// whose secondary URI matches uri, and it otherwise loads or creates one for uri itself.
  /// </summary>
  public Server(
    Uri uri,
    IContainerExtension container,
    IClientService clientService,
    IClientApplicationStartupMode startupMode,
    IEventAggregator eventAggregator,
    IGroupPolicies groupPolicies,
    IHorizonClient client,
    ILoggerFactory loggerFactory,
    IMonitorService monitorService,
    IPreference preference,
    IServerService serverService,
    ISavePasswordService savePasswordService,
    IApplication app
  )
  {
    this.Uri = uri;
    this.client = client;
    this.container = container;
    this.clientService = clientService;
    this.startupMode = startupMode;
    this.eventAggregator = eventAggregator;
    this.groupPolicies = groupPolicies;
    this.logger = loggerFactory.GetLogger<Server>();
    this.preference = preference;
    this.serverService = serverService;
    this.monitorService = monitorService;
    this.savePasswordService = savePasswordService;
    this.app = app;
    this.entitlementActionScheduler = (container.Resolve<Func<IServer, IEntitlementActionScheduler>>())(this);

    // When the feature is on, connecting through a secondary address reuses the primary server's
    // preference entry, so remembered user names and settings are shared.
    if (!groupPolicies.IsFeatureDisabled(Features.HideSecondaryServer))
    {
      logger.For().Info("Feature {feature} is enabled.", Features.HideSecondaryServer);
      serverPreference = preference.FindServer(s => s.IsSecondaryUri(uri));
    }

    // Runs when the feature is off or when no entry lists uri as a secondary URI.
    serverPreference ??= preference.LoadServer(uri);

    // Only the factory delegate is stored here. CreateHorizonServer runs on first access.
    horizonServer = new Lazy<IHorizonServer>(CreateHorizonServer);
  }

  /// <summary>
  /// Returns false without connecting when the server service takes over the connection through
  /// Handoff. Otherwise it returns the result of the SDK Connect call; later progress arrives
  /// through the events wired in CreateHorizonServer.
  /// </summary>
  public bool Connect(IParametricPreference? parametricPreference = null)
  {
    logger
      .For()
      .Info("Connecting to {server} by {parametricType}", Uri, parametricPreference?.ParametricType ?? ParametricType.User);

    // The scheduler is started before the handoff check, so it runs even when the connection is
    // handed off.
    this.entitlementActionScheduler?.Start();
    this.ParametricPreference = parametricPreference;
    if (this.serverService.Handoff(this, parametricPreference))
    {
      // Connect is handled by a different client.
      return false;
    }

    // Reset before the new attempt so that a logout during this connection is forwarded to the UI
    // only after this connection has logged in.
    loggedInThisConnection = false;
    this.UpdateServerConnection();

    return ConnectCore(parametricPreference);
  }

  /// <summary>
  /// Copies all connection settings into the client and the SDK server, then starts the SDK
  /// connection. The parameter is the same object that Connect has just stored in
  /// ParametricPreference.
  /// </summary>
  private bool ConnectCore(IParametricPreference? parametricPreference)
  {
    // Set to true only when the parametric preference explicitly says true. A missing preference
    // or a null value gives false.
    this.client.NoRenvivanAddins = this.ParametricPreference?.NoRenvivanAddins == true;
    // Code download stays enabled unless the feature is disabled or group policy sets
    // AllowPluginUpdate to false explicitly; a null policy value counts as allowed.
    this.client.CodeDownloadV2Supported = !groupPolicies.IsFeatureDisabled(Features.CodeDownload) && groupPolicies.AllowPluginUpdate != false;

    // Example: if group policy has no cipher string and the parametric preference has none, the
    // user preference's value is used. If all three are null, the client keeps whatever value it
    // already had. The cipher suite and TLS range lines below follow the same rule.
    string? cipherLevel = this.groupPolicies.CipherString ?? this.ParametricPreference?.CipherString ?? this.preference.CipherString;
    if (cipherLevel != null) this.client.CipherString = cipherLevel;

    string? cipherSuites = this.groupPolicies.CipherSuites ?? this.ParametricPreference?.CipherSuites ?? this.preference.CipherSuites;
    if (cipherSuites != null) this.client.CipherSuites = cipherSuites;

    var tlsVersionRange = this.groupPolicies.TlsVerRange ?? this.ParametricPreference?.TlsVerRange ?? this.preference.TlsVerRange;
    if (tlsVersionRange != null) this.client.TlsVerRange = tlsVersionRange.Value;

    // Unlike the cipher settings, this one is always assigned, because the final fallback is the
    // user preference's own value.
    this.client.DisableOnlineRevocationCheck = this.groupPolicies.IgnoreRevocation ?? this.ParametricPreference?.SkipCRLRevocationCheck ?? this.preference.SkipCrlRevocation;

    this.HorizonServer.WorkspaceOneHostname = this.ServerPreference.WorkspaceOneHost;

    // Set AnonymousLogin property of SDK
    this.HorizonServer.AnonymousLoginEnabled = this.groupPolicies.UnauthenticatedAccessEnabled ?? this.ParametricPreference?.UnauthenticatedAccess ?? this.serverService.LaunchAnonymousLoginEnabled ?? this.preference.AnonymousLoginEnabled;

    // Set AAD/Password logIn settings
    this.HorizonServer.AzureActiveDirectoryLoginVADCAlwaysPrompt = this.groupPolicies.AzureActiveDirectoryLoginVADCAlwaysPrompt.GetValueOrDefault();
    // A missing Azure AD policy reads as false here. The client ID and resource prefix stay null
    // when no policy sets them.
    this.HorizonServer.AzureActiveDirectoryLoginVADCEnabled = this.groupPolicies.AzureActiveDirectoryLoginVADCEnabled.GetValueOrDefault();
    this.HorizonServer.AzureActiveDirectoryClientId = this.groupPolicies.AzureActiveDirectoryClientId ?? null;
    this.HorizonServer.AzureActiveDirectoryDeviceResourceUriPrefix = this.groupPolicies.AzureActiveDirectoryDeviceResourceUriPrefix ?? null;

    // set login modes
    this.HorizonServer.AzureActiveDirectoryLogin = parametricPreference?.AzureActiveDirectoryLogin ?? this.preference.AzureActiveDirectoryLogin;


    // Secure values are turned into plain strings for the SDK. When nothing is supplied they
    // become empty strings, not null.
    this.HorizonServer.SAMLArtifact = ParametricPreference?.SAMLart?.ToPlainString() ?? string.Empty;
    this.HorizonServer.OAuthCode = ParametricPreference?.OAuthCode?.ToPlainString() ?? string.Empty;
    this.HorizonServer.RedirectUrl = ParametricPreference?.RedirectUrl ?? string.Empty;

    // The tenant domain is replaced only when the parametric preference supplies a non-empty one.
    // Otherwise the SDK keeps its previous value.
    var tenantDomainFromVELLATRO = ParametricPreference?.DomainName;
    if (!string.IsNullOrEmpty(tenantDomainFromVELLATRO))
    {
      HorizonServer.OAuthTenantDomain = tenantDomainFromVELLATRO;
    }

    // For URI launches, both the last login and the global preference must allow current-user
    // login. For example, a last login as current user with the global option off gives false.
    // Other launch types take the parametric value first and fall back to the global option.
    if (ParametricPreference?.ParametricType == ParametricType.URI)
    {
      HorizonServer.LogInAsCurrentUserEnabled = this.ServerPreference.LastLoginAsCurrentUser && this.Preference.LoginAsCurrentUser;
      logger.For().Info("LastLoginAsCurrentUser: {0}, LoginAsCurrentUser: {1}", this.ServerPreference.LastLoginAsCurrentUser, this.Preference.LoginAsCurrentUser);
    }
    else
    {
      HorizonServer.LogInAsCurrentUserEnabled = parametricPreference?.LoginAsCurrentUser ?? this.Preference.LoginAsCurrentUser;
      logger.For().Info("LoginAsCurrentUser: {Enabled}", HorizonServer.LogInAsCurrentUserEnabled);
    }

    this.HorizonServer.AllowFallBackToNTLM = this.groupPolicies.AllowFallBackToNTLM ?? false;
    // Turns on when Uri.Host equals any entry in the policy list, compared without regard to case.
    // A null list gives false.
    this.HorizonServer.AlwaysUseNTLM = this.groupPolicies.ServersAlwaysUseNTLM?.Any(s => Uri.Host.CompareNoCase(s) == 0) ?? false;
    this.HorizonServer.RecursiveUnlockEnabled = this.groupPolicies.RecursiveUnlockEnabled ?? true;

    // The machine principal is only assigned when current-user login is on. Otherwise the SDK
    // keeps any earlier value.
    if (HorizonServer.LogInAsCurrentUserEnabled)
    {
      this.HorizonServer.ClientMachinePrincipal = this.groupPolicies.ClientMachinePrincipal;
    }

    this.HorizonServer.ListSmartCardCertsOnly = this.groupPolicies.ListSmartCardCertsOnly ?? false;
    this.HorizonServer.EnableSmartCardSSO = this.groupPolicies.EnableSmartCardSSO ?? true;

    this.HorizonServer.UsbRedirectionEnabled = this.groupPolicies.UsbRedirInstalled ?? false;

    // Needs all three conditions. For example, with the feature on and the preference enabled, an
    // absolute IDP URL or any SAML artifact is enough; without both, TrueSSO unlock is off.
    this.HorizonServer.TrueSSOUnlockEnabled =
      !this.groupPolicies.IsFeatureDisabled(Features.TrueSSOUnlock)
      && this.preference.TrueSSOUnlockEnabled
      && (Uri.IsWellFormedUriString(ParametricPreference?.IDPUrl, UriKind.Absolute) || ParametricPreference?.SAMLart != null);
    logger.For().Info("TrueSSOUnlockEnabled={TrueSSOUnlockEnabled} (IDPUrl={IDPUrl}, SAMLart={SAMLart})", HorizonServer.TrueSSOUnlockEnabled, ParametricPreference?.IDPUrl ?? "<null>", ParametricPreference?.SAMLart != null);

    // Titan mode is on when no Titan version was supplied and off when a version string is
    // present.
    this.HorizonServer.TitanEnabled = string.IsNullOrEmpty(ParametricPreference?.TitanVersion);

    this.client.BlastDynamicPathSupported = this.groupPolicies.AllowBlastDynamicPath ?? this.preference.AllowBlastDynamicPath;
    // Settings must all be in place before this call, because the SDK starts the connection from
    // them and reports progress only through events.
    return this.HorizonServer.Connect();
  }

  /// <summary>
  /// Records where this connection goes and how it was started. The primary address comes from the
  /// preference, so it can differ from ServerAddress.
  /// </summary>
  private void UpdateServerConnection()
  {
    ServerConnection.ServerAddress = Uri;
    ServerConnection.PrimaryServer = ServerPreference.Uri;

    // Only ever set to true here. A new ServerConnection created by Disconnect starts again from
    // the default.
    if (startupMode.Unattended)
    {
      ServerConnection.Unattended = true;
    }

    logger.For().Info("Current connection is Unattended? {Unattended}", ServerConnection.Unattended);

    // HorizonId and Mid are copied only for URI-type launches and only when they are non-empty.
    // IsWS1Access also relies on HorizonId.
    if (ParametricPreference?.ParametricType == ParametricType.URI)
    {
      if (!string.IsNullOrEmpty(ParametricPreference?.HorizonId))
      {
        ServerConnection.HorizonId = ParametricPreference.HorizonId;
        logger.For().Info("Current connection HorizonId is {HorizonId}", ServerConnection.HorizonId);
      }

      if (!string.IsNullOrEmpty(ParametricPreference?.Mid))
      {
        ServerConnection.Mid = ParametricPreference.Mid;
        logger.For().Info("Current connection Mid is {Mid}", ServerConnection.Mid);
      }
    }
  }

  /// <summary>
  /// Shows the warning unless group policy disables the message. It also needs either a meaningful
  /// application session that is not a forever session, or a meaningful forever session on an
  /// anonymous login. For example, a forever app session on a named login gives false.
  /// </summary>
  private bool ShouldShowIdleTimeoutWarning()
  {
    var shouldShow = !groupPolicies.DisableClientIdleTimeOutMessage.GetValueOrDefault()
      && (HasMeaningfulNonForeverAppSession || (HasMeaningfulForeverSession && IsAnonymousAuthenticated));

    logger.For().Debug("Show the session idle timeout warning: {shouldShow}", shouldShow);
    return shouldShow;
  }

  /// <summary>
  /// Tries to answer an authentication request without the auth view. It returns true once it has
  /// submitted credentials or started a biometric prompt, and false when the caller should show the
  /// view. The anonymous, kiosk and command-line paths come first; saved credentials are tried
  /// last.
  /// </summary>
  private bool AutoLogin(IHorizonAuthentication auth)
  {
    var didAutoAuth = false;
    // The user name is fixed when the SDK marks it read-only or when group policy supplies one.
    var userReadonly = auth.UserReadonly || !string.IsNullOrEmpty(groupPolicies.UserName);
    // The domain is fixed when group policy supplies one, or when a fixed user name is being
    // re-authenticated.
    var domainReadonly = (userReadonly && auth.IsReAuthentication) || !string.IsNullOrEmpty(groupPolicies.DomainName);
    var isReauthentication = auth.IsReAuthentication;
    // Both saved-password and biometric support also require SavePassword to be on in this
    // server's preference.
    var saveCredentialSupported = savePasswordService.SavePasswordSupported(auth.CredentialCacheTimeout, ServerTrustState) && serverPreference.SavePassword;
    var biometricsSupported = savePasswordService.BioMetricsAuthSupported(auth.BiometricsCacheTimeout, ServerTrustState) && serverPreference.SavePassword;

    // Anonymous logins are answered automatically only in non-interactive, unattended or CLI
    // startup, and only when an account is configured. In every other case the view is shown.
    if (auth.AuthType == HorizonAuthType.Anonymous)
    {
      // Kiosk or Non-interactive mode (Parameters for URI is excluded)
      if (startupMode.NonInteractive || startupMode.Unattended || startupMode.ParametricType == ParametricType.CLI)
      {
        // The group policy account takes precedence over the parametric one.
        var user = groupPolicies.UnauthenticatedAccessAccount ?? ParametricPreference?.UnauthenticatedAccessAccount;
        if (!string.IsNullOrEmpty(user))
        {
          logger.For().Info("Perform Anonymous auto-login for non-interactive mode, bypassing auth view.");
          SubmitAnonymousLogin(user);

          return true;
        }
        else
        {
          logger.For().Warn("Anonymous auto-login failed: no UnauthenticatedAccessAccount configured.");
        }
      }

      return false;
    }

    // Any other authentication type except Windows password always goes to the auth view.
    if (auth.AuthType != HorizonAuthType.WindowsPassword)
    {
      return false;
    }

    // Kiosk mode submits the parametric credentials without further checks. Copy gives the
    // submission its own SecureString, separate from the one that
    // ParametricPreference.ClearSensitiveInfo handles inside SubmitKioskWindowsPassword.
    if (startupMode.Unattended)
    {
      logger.For().Info("Perform Kiosk auto-login, bypassing auth view.");
      SubmitKioskWindowsPassword(ParametricPreference?.UserName, ParametricPreference?.Password?.Copy(), ParametricPreference?.DomainName);

      return true;
    }

    // Group policy values win here too. An empty policy user or domain falls through to the
    // parametric value, but the password falls through only when the policy password is null.
    if (ParametricPreference?.ParametricType == ParametricType.CLI && startupMode.NonInteractive)
    {
      var password = groupPolicies.Password ?? ParametricPreference?.Password?.Copy();
      var userName = !string.IsNullOrEmpty(groupPolicies.UserName) ? groupPolicies.UserName : ParametricPreference?.UserName;
      var domainName = !string.IsNullOrEmpty(groupPolicies.DomainName) ? groupPolicies.DomainName : ParametricPreference?.DomainName;

      // Without both a user name and a non-empty password, this branch is skipped and the
      // saved-credential checks below still run.
      if (!string.IsNullOrEmpty(userName) && password?.Length > 0)
      {
        logger.For().Info("Perform CLI auto-login, bypassing auth view.");

        // Example: a bare user name with no domain, when the broker lists exactly one domain, is
        // submitted with that domain. With no domains listed, it is submitted with an empty
        // domain. With several domains, the method returns false.
        userName.NormalizeUser(domainName, out string user, out string domain);
        if (string.IsNullOrEmpty(domain) && !user.IsUserPrincipalName() && !user.IsSAMAccountName())
        {
          var domains = auth.Domains;
          if (domains?.Count == 1)
          {
            domain = domains[0];
          }
          else if (domains?.Count > 1)
          {
            // The username carries no domain and the broker supplied several — auto-login can
            // not disambiguate safely, so let the user decide in the authentication view.
            logger.For().Info("CLI auto-login deferred: multiple domains and none specified.");
            return false;
          }
        }

        SubmitWindowsPassword(user, password, domain);
        return true;
      }
    }

    // Saved credentials are used only for a first authentication whose user and domain are both
    // editable.
    if (saveCredentialSupported || biometricsSupported)
    {
      if (!userReadonly && !domainReadonly && !isReauthentication)
      {
        // Biometrics takes precedence. The matching cache timeout decides which stored credential
        // is retrieved.
        var auto = (biometricsSupported
          ? auth.BiometricsCacheTimeout
          : auth.CredentialCacheTimeout);

        var credential = savePasswordService.RetrieveCredential(this, auto);
        // A missing credential or an empty password leaves didAutoAuth false, so the auth view
        // appears.
        if (credential?.Password?.Length > 0)
        {
          if (biometricsSupported)
          {
            logger.For().Info("Perform biometrics authentication.");
            didAutoAuth = true;
            // The prompt completes later, but didAutoAuth is already true, so the caller does not
            // open the auth view meanwhile. On success the credentials are submitted. Failure or
            // cancel calls CancelLogin(false), which disconnects. Any other result turns off
            // SavePassword, deletes the stored credential and asks for normal authentication.
            savePasswordService.PromptBiometricsAuth((bioAuthResult) =>
            {
              app.Invoke(() =>
              {
                if (bioAuthResult == BiometricsAuthenticationResult.Success)
                {
                  // The credential is fetched again because the outer one has already been cleared
                  // by the time the callback runs.
                  var credential = savePasswordService.RetrieveCredential(this, auto);
                  // Three user name forms are handled. A name that parses in SAM account form goes
                  // first, a UPN is sent with a null domain, and anything else uses the stored
                  // domain.
                  if (credential.UserName.ParseSAMAccountName(out string user, out string password))
                  {
                    SubmitWindowsPassword(credential.UserName, credential.Password, password);
                  }
                  else if (credential.UserName.IsUserPrincipalName())
                  {
                    SubmitWindowsPassword(credential.UserName, credential.Password, null);
                  }
                  else
                  {
                    SubmitWindowsPassword(credential.UserName, credential.Password, credential.Domain);
                  }
                  credential.ClearSensitiveInfo();
                }
                else if (bioAuthResult == BiometricsAuthenticationResult.AuthenticationFailed || bioAuthResult == BiometricsAuthenticationResult.UserCancel)
                {
                  logger.For().Info("Cancel biometrics authentication or Biometrics authentication failed.");
                  CancelLogin(false);
                }
                else
                {
                  logger.For().Info("Fallback to other authentication.");
                  // Turning off SavePassword and removing the stored entry stops the next login
                  // from trying biometrics again.
                  ServerPreference.SavePassword = false;
                  savePasswordService.RemoveSavedCredential(this);
                  serverService.AuthenticationRequired(this, auth);
                }
              });
            });
          }
          else
          {
            logger.For().Info("Perform save password authentication.");
            didAutoAuth = true;

            // This uses the same user name form handling as the biometric path, but it runs at
            // once.
            if (credential.UserName.ParseSAMAccountName(out string user, out string password))
            {
              SubmitWindowsPassword(credential.UserName, credential.Password, password);
            }
            else if (credential.UserName.IsUserPrincipalName())
            {
              SubmitWindowsPassword(credential.UserName, credential.Password, null);
            }
            else
            {
              SubmitWindowsPassword(credential.UserName, credential.Password, credential.Domain);
            }
          }
          // Runs for both paths. In the biometric path the callback therefore has to fetch the
          // credential again.
          credential.ClearSensitiveInfo();
        }
      }
    }

    return didAutoAuth;
  }

  /// <summary>
  /// Records the desktop name and server URL through RecentSessionFileHelper, or deletes the
  /// record. Only desktop sessions supply a name, so an application session writes an empty name
  /// with the server URL. Write or delete failures are logged and not thrown.
  /// </summary>
  private void UpdateRecentSessionConnection(ISession? session, bool deleteIfNoSessions = false)
  {
    var sessionName = session != null && session.IsDesktop ? session.Name : string.Empty;
    var serverUrl = Uri?.ToString() ?? string.Empty;
    // The record is deleted when the caller asks for it, or when both the name and the URL are
    // empty.
    var shouldDelete = deleteIfNoSessions || (string.IsNullOrEmpty(sessionName) && string.IsNullOrEmpty(serverUrl));
    try
    {
      RecentSessionFileHelper.WriteOrDeleteRecentSession(sessionName, serverUrl, shouldDelete);
    }
    catch (Exception ex)
    {
      logger.LogError(ex, shouldDelete ? "Failed to delete RecentSession.txt" : "Failed to write RecentSession.txt");
      return;
    }

    if (shouldDelete)
    {
      logger.For().Debug("Deleted RecentSession.txt as session count is zero or both fields are empty.");
    }
    else
    {
      // This text is built only for the debug log. The helper writes the record itself.
      var content = $"DesktopName: {sessionName}\n" +
                    $"ServerURL: {serverUrl}";
      logger.For().Debug("Writing to RecentSession.txt: {Content}", content);
    }
  }

  /// <summary>
  /// Runs once, through the Lazy field. It builds the SDK server for Uri, copies identity values
  /// from the preference and subscribes to every SDK event. Each handler captures this instance and
  /// sends it along with the event.
  /// </summary>
  private IHorizonServer CreateHorizonServer()
  {
    var builder = new UriBuilder(Uri);
    // Example: with Mid set to m1 and no existing query, the SDK address gets ?mid=m1. Without
    // Mid, Uri is used unchanged.
    if (!string.IsNullOrEmpty(ParametricPreference?.Mid))
    {
      builder.Query = QueryHelpers.AddQueryString(builder.Query, "mid", ParametricPreference.Mid);
    }

    var server = HorizonFactory.CreateServer(builder.Uri);
    server.Guid = this.ServerPreference.Guid;
    server.currentClientType = 2u;
    // The launching URI is built from the preference's URI, which may be the primary address
    // rather than Uri.
    server.LaunchingUri = this.ServerPreference.Uri.BuildViewUri();

    // A second Connecting handler further down attaches the tunnel error handlers. Both handlers
    // run for each event.
    server.Connecting += () =>
    {
      serverService
        .Connecting(this);
    };

    server.Connected += () =>
    {
      serverService
        .Connected(this);
    };

    server.ConnectionFailed += error =>
    {
      serverService
        .ConnectionFailed(this, error);
    };

    server.Handoff += () =>
    {
      serverService.Handoff(this, ParametricPreference);
    };

    server.AuthenticationFailed += error =>
    {
      serverService.AuthenticationFailed(this, error);
    };

    // When the certificate is trusted, that is saved first, along with a remembered RSA user.
    // OAuth refresh-token requests are answered at once. Other types go through AutoLogin, and
    // when AutoLogin declines the server service shows the auth view.
    server.AuthenticationRequired += auth =>
    {
      if (server.Certificate.State == HorizonCertificateState.Trusted)
      {
        serverPreference.IsValidCertificate = true;
        preference.SaveServer(serverPreference);
      }

      // The RSA user is saved only when remembering user names is allowed by group policy or
      // preference.
      if (ServerConnection.RsaUserName != null && preference.IsRememberUsername(groupPolicies))
      {
        serverPreference.LastRSAUser = ServerConnection.RsaUserName;
        preference.SaveServer(serverPreference);
      }

      // Workspace ONE access submits a null token and domain. Otherwise the token comes from the
      // parametric or stored values, unless group policy forces private mode, in which case it is
      // null. The domain comes from policy, then the parametric preference, then the last domain.
      if (auth.AuthType == HorizonAuthType.OAuthRefreshToken)
      {
        if (IsWS1Access)
        {
          ServerPreference.LastRefreshToken = null;
          SubmitOAuthRefreshToken(null, null);
        }
        else
        {
          ServerPreference.LastRefreshToken = null;
          SubmitOAuthRefreshToken(groupPolicies.ForcePrivateMode == true ? null : (ParametricPreference?.RefreshToken ?? ServerPreference.LastRefreshToken),
                                    groupPolicies.DomainName ?? ParametricPreference?.DomainName ?? ServerPreference.LastDomain);
        }
      }
      else if (!AutoLogin(auth))
      {
        serverService.AuthenticationRequired(this, auth);
      }
    };

    server.Authenticating += () =>
    {
      serverService.Authenticating(this);
    };

    // After login, this handler caches the identity, registers shadow sessions and clears
    // parametric secrets. It then saves remembered names and sets up resumption monitoring. It
    // notifies the service before creating the shortcuts emitter, refreshes the saved password and
    // finally updates the pre-launch permission. The order matters: for example, secrets are
    // cleared before anything is persisted.
    server.LoggedIn += () =>
    {
      loggedInThisConnection = true;
      cachedSignedInUPN = server.SignedInUser;
      cachedSignedInUserName = server.SignedInUserName;

      // Only URI launches marked as shadow sessions that name an entitlement add it to the
      // collaboration list.
      if (ParametricPreference?.ParametricType is ParametricType.URI)
      {
        if (ParametricPreference?.IsShadowSession == true)
        {
          if (!string.IsNullOrEmpty(ParametricPreference?.Entitlement))
          {
            AddShadowSession(ParametricPreference.Entitlement);
          }
        }
      }

      // Parametric secrets are no longer needed once login has succeeded.
      ParametricPreference?.ClearSensitiveInfo();

      // Clear refresh token because we should not reuse the refresh token next time. (It's refresh_once)
      ServerPreference.LastRefreshToken = null;

      // Each field is saved only when a value was captured. LastLoginAsCurrentUser is not
      // overwritten by URI launches, which read it in ConnectCore instead.
      if (preference.IsRememberUsername(groupPolicies))
      {
        if (ServerConnection.UserName != null)
        {
          serverPreference.LastUsername = ServerConnection.UserName;
        }

        if (ServerConnection.RsaUserName != null)
        {
          serverPreference.LastRSAUser = ServerConnection.RsaUserName;
        }

        if (ParametricPreference?.ParametricType != ParametricType.URI)
        {
          serverPreference.LastLoginAsCurrentUser = server.LastLogInAsCurrentUser;
        }
      }

      if (preference.IsRememberDomain(groupPolicies))
      {
        if (ServerConnection.DomainName != null)
        {
          serverPreference.LastDomain = ServerConnection.DomainName;
        }
      }

      // One save covers the certificate, name, domain and refresh-token changes made above.
      preference.SaveServer(serverPreference);

      if (PendingAutoConnect)
      {
        preference.AutoConnectServer = Uri;
        PendingAutoConnect = false;
      }

      // Any existing monitor is disposed first, so a second login event does not leave two
      // monitors running.
      DeleteResumptionMonitor();
      // Setup application resumption monitor when the server is not only authenticated, but a real desktop/app connection
      if (!ServerConnection.Unattended)
      {
        // Unattended connections get no resumption monitor and no subscriptions.
        resumptionMonitor = container.Resolve<Func<IServer, IApplicationResumptionMonitor>>()
          .Invoke(this);
        resumptionMonitor?.AuthDone();

        // The OpenApplicationsEvent payload is compared by reference, so only the server it names
        // starts app resumption. The last Subscribe argument keeps the handler alive strongly,
        // which is why the tokens are disposed on LoggedOut.
        subscriptionTokens.Add(
          this.eventAggregator.GetEvent<OpenApplicationsEvent>()?.Subscribe(g =>
          {
            if (ReferenceEquals(g, this))
            {
              resumptionMonitor?.StartAppResumption();
            }
          }, ThreadOption.UIThread, true));
        // Resumption starts only for application sessions that are not in multi-launch mode and
        // not pre-launched.
        subscriptionTokens.Add(
          this.eventAggregator.GetEvent<SessionConnectedEvent>()?.Subscribe(session =>
          {
            if (session.IsApplication && !session.IsMultiLaunchMode && !session.InPrelaunchMode)
            {
              resumptionMonitor?.StartAppResumption();
            }
          }, ThreadOption.UIThread, true));
      }

      serverService.LoggedIn(this);

      // The null check keeps to one emitter per connection. Disconnect clears it so that a later
      // login creates a new one.
      if (!startupMode.Unattended && !server.IsWs1Mode && shortcutsEmitter == null)
      {
        logger.LogDebug("Create shortcuts emitter for {ServerURL}", Uri);

        // Create shortcuts emitter after authenticated for store entitlement toggle condition check.
        shortcutsEmitter = container.Resolve<Func<IServer, IShortcutsInstallEmitter>>().Invoke(this);
      } 
      else
      {
        logger.LogDebug("No need to create shortcuts emitter for {ServerURL}", Uri);
      }

      // Keeps the stored credential in line with the one that has just succeeded.
      if (serverPreference.SavePassword)
      {
        savePasswordService.UpdateSavedCredential(this);
      }

      // Applied after login because IsPreLaunchAllowed depends on anonymous authentication and on
      // the parametric launch type.
      HorizonServer.SetPrelaunchAllow(IsPreLaunchAllowed);
    };

    // These four broker error handlers pass on only the error message, which may be null. The
    // compliance, warning and general handlers below pass on the whole error object.
    server.BrokerErrorNotAuthenticated += error =>
    {
      serverService
        .NotAuthenticatedError(this, error?.Message);
    };

    server.BrokerErrorConfiguration += error =>
    {
      serverService
        .ConfigurationError(this, error?.Message);
    };

    server.BrokerErrorKillSession += error =>
    {
      serverService
        .KillSessionError(this, error?.Message);
    };

    server.BrokerErrorNotEntitled += error =>
    {
      serverService
        .NotEntitledError(this, error?.Message);
    };

    server.BrokerErrorNotInCompliance += error =>
    {
      serverService
        .NotInComplianceError(this, error);
    };

    server.ErrorWarning += error =>
    {
      serverService
        .Warning(this, error);
    };

    server.ErrorGeneral += error =>
    {
      serverService
        .GeneralError(this, error);
    };

    server.ErrorCodeMonitor += error =>
    {
      serverService
        .CodeMonitorError(this, error);
    };

    server.Launching += entitlement =>
    {
      serverService
        .EntitlementLaunching(this, entitlement);
    };

    server.LaunchFailed += error =>
    {
      serverService
        .LaunchFailed(this, error);
    };

    server.PrelaunchFailed += error =>
    {
      serverService
        .PrelaunchFailed(this, error);
    };

    // Logs the existing protocol against the entitlement's preferred one. It then publishes
    // SwitchProtocolEvent so the UI can react to the mismatch.
    server.LaunchSwitchProtocol += (protocolSwitchInfo) =>
    {
      var entitlement = LookupEntitlement(protocolSwitchInfo.EntitlementId);
      logger.For().Error(
        "Protocol mismatch for {EntitlementId}, existing protocol is {ExistingProtocol}, preferred protocol is {PreferredProtocol}.",
        protocolSwitchInfo.EntitlementId,
        protocolSwitchInfo.ExistingProtocol.ToString(),
        entitlement.PreferredProtocol.ToString());

      eventAggregator
        .GetEvent<SwitchProtocolEvent>()
        .Publish(new SwitchProtocolEventArgs
        {
          Server = this,
          EntitlementId = protocolSwitchInfo.EntitlementId,
          ExistingProtocol = protocolSwitchInfo.ExistingProtocol
        });
    };

    // Launch settings are prepared without a parametric preference. The SDK is told that
    // preparation is done whether or not the id resolved to an entitlement.
    server.ResumingFromWakeUpPrepareLaunch += (entitlementId) =>
    {
      var entitlement = LookupEntitlement(entitlementId);
      if (entitlement == null)
      {
        logger.For().Error("Invalid id: {id} , ignore.", entitlementId);
      }
      else
      {
        logger.For().Debug("Prepare launch for {id}.", entitlementId);
        PrepareLaunch(entitlement, null);
      }

      HorizonServer.OnResumingFromWakeUpPrepareLaunchDone(entitlementId);
    };

    server.ResumingFromWakeUpProgress += message =>
    {
      eventAggregator
        .GetEvent<ResumingFromWakeUpProgressEvent>()
        .Publish(new ResumingFromWakeUpProgressEventArgs
        {
          Server = this,
          Message = message
        });
    };

    server.ResumingFromWakeUpWarning += warning =>
    {
      eventAggregator
        .GetEvent<ResumingFromWakeUpWarningEvent>()
        .Publish(new ResumingFromWakeUpWarningEventArgs
        {
          Server = this,
          Title = warning.Title,
          Information = warning.Information,
          QuitClient = warning.QuitClient
        });
    };

    // Same steps as Unlocked, except that the launch item list is not refreshed.
    server.ResumingFromWakeUpSSOUnLocked += () =>
    {
      this.resumptionMonitor?.AuthDone();
      eventAggregator?.GetEvent<ServerUnlockedEvent>()?.Publish(this);
      if (serverPreference.SavePassword)
      {
        savePasswordService.UpdateSavedCredential(this);
      }
    };

    server.ResumingFromWakeUpHideInfoBar += () =>
    {
      this.resumptionMonitor?.HideResumptionPrompt();
    };

    server.LaunchRetry += retryInfo =>
    {
      serverService
        .EntitlementLaunchRetrying(this, retryInfo.EntitlementId, retryInfo.TimeoutSeconds);
    };

    // Downloads icons and tells the monitor and the service that entitlements are loaded. The
    // version restriction warning is shown only for a non-empty message and only once per
    // connection.
    server.Loaded += warning =>
    {
      server.DownloadAllIcons();

      resumptionMonitor?.EntitlementsLoaded();

      serverService
        .EntitlementsUpdated(this);

      if (!string.IsNullOrEmpty(warning?.Message) && !clientVersionRestrictionWarned)
      {
        clientVersionRestrictionWarned = true;
        serverService.WarnClientVersionRestricted(this, warning);
      }
    };

    // Shortcuts and file associations are set up only after all icons are ready. When no emitter
    // exists, the shortcut step does nothing.
    server.AllIconsReady += () =>
    {
      eventAggregator
        .GetEvent<EntitlementIconsReadyEvent>()
        .Publish(this);

      shortcutsEmitter?.InstallShortcuts();

      RegisterAppAssociationsAsync();
    };

    server.FileInstallInfoAllReady += () =>
    {
      serverService.OnFileInstallInfoAllReady(this);
    };

    server.FileInstallDone += (installationInfo) =>
    {
      serverService.OnFileInstallDone(this, installationInfo);
    };

    server.FileInstallAllDone += () =>
    {
      serverService.OnFileInstallAllDone(this);
    };

    // Enumerates a copy of the matching sessions, because disconnecting can change Sessions while
    // the loop runs. Forever sessions and desktops stay connected.
    server.Locked += () =>
    {
      logger.For().Info("Disconnect non-forever app sessions after SSO locked.");
      foreach (var session in Sessions.Where(s => s.IsApplication && !s.IsForeverSession).ToList())
      {
        logger.For().Info("Disconnect {Session}.", session.Id);
        session.Disconnect();
      }
    };

    server.Unlocking += () =>
    {
      serverService.Unlocking(this);
    };

    // Restarts resumption, refreshes entitlements, tells listeners the server is unlocked and
    // refreshes the stored credential when SavePassword is on.
    server.Unlocked += () =>
    {
      resumptionMonitor?.AuthDone();
      server.RefreshLaunchItemList();
      eventAggregator?.GetEvent<ServerUnlockedEvent>()?.Publish(this);
      if (serverPreference.SavePassword)
      {
        savePasswordService.UpdateSavedCredential(this);
      }
    };

    server.AuthStatusUpdated += () =>
    {
      serverService.GetAuthStatusDone(this);
    };

    // This handler runs alongside the LoggingOut handler further down that detaches the tunnel
    // error handlers.
    server.LoggingOut += () =>
    {
      // Forward LoggingOut to UI only when this server previously signed in (we have an active UI session to tear down).
      // Otherwise, handle it silently.
      logger.For().Debug("Handling logging-out notification for {uri}; loggedInThisConnection={loggedInThisConnection}.", Uri, loggedInThisConnection);
      if (loggedInThisConnection)
      {
        serverService.LoggingOut(this);
      }
      else
      {
        // Suppress the menu update because there is no menu item to update.
        logger.For().Debug("Suppressing logging-out notification for {uri}: the current connection did not complete login.", Uri);
        serverService.UpdateServerConnection(this);
      }
    };

    server.LogoutRequired += url =>
    {
      serverService.LogoutRequired(this, url);
    };

    // Resets the login flag, drops the resumption monitor and notifies the service. It then
    // disposes the event subscriptions made in LoggedIn and empties the list.
    server.LoggedOut += () =>
    {
      loggedInThisConnection = false;
      DeleteResumptionMonitor();
      serverService.LoggedOut(this);

      subscriptionTokens.ForEach((token) => token.Dispose());
      subscriptionTokens.Clear();
    };

    server.SessionReadyToConnect += session =>
    {
      serverService.SessionReadyToConnect(this, session);
    };

    server.SessionConnected += () =>
    {
      serverService.SessionConnected(this);
    };

    // Exceptions from the service are logged here so they do not reach the SDK's event call.
    server.SessionTrueSSOUnlock += (args) =>
    {
      logger.For().Debug("SessionTrueSSOUnlock received: Name={Name}, Session={Session}", args.Name, args.Session);
      try
      {
        this.serverService.TrueSSOUnlock(this, args.Name, args.Session, args.Token);
      }
      catch (Exception ex)
      {
        logger.For().Exception(ex, "TrueSSOUnlock handler threw an exception.");
      }
    };

    // Matches the ended session by Id and stops if it is not tracked. It then updates the
    // recent-session record when that policy is on. Sessions in pre-launch mode go no further.
    // Otherwise, when the server is logged in with no pending launch and no meaningful sessions
    // left, the service is told that all sessions have ended.
    server.SessionEnded += session =>
    {
      var s = Sessions.FirstOrDefault(x => x.Id.Equals(session.Id));
      if (s is null)
      {
        return;
      }

      if (!Sessions.Remove(s))
      {
        return;
      }

      if (groupPolicies.UrlRedirToConnectedAgent.GetValueOrDefault())
      {
        if (Sessions.Count > 0)
        {
          logger.For().Debug("UpdateRecentSessionConnection called on ending session");
          // The last entry is the most recently created of the remaining sessions, because
          // OnSessionCreated appends.
          var remainingSession = Sessions[Sessions.Count - 1];
          UpdateRecentSessionConnection(remainingSession, false);
        }
        else
        {
          UpdateRecentSessionConnection(null, true);
        }
      }

      if (session.InPrelaunchMode)
      {
        return;
      }

      if (IsLoggedIn && !HasPendingLaunch && !MeaningfulSessions.Any())
      {
        // When the session ended because the multiplexed session was established elsewhere, the
        // client is moved to the background and hidden before the all-ended notice.
        if (session.DisconnectedReason == HorizonSessionDisconnectReason.Code.WsnmMultiplexingSessionEstablished)
        {
          logger.For().Info("All sessions are stolen, move client to background, and logoff server.");
          serverService.IsBackground = true;
          eventAggregator.GetEvent<ClientHideEvent>().Publish();
        }

        serverService
          .AllSessionsEnded(this, session.DisconnectedReason);
      }
    };

    server.IdleTimeoutWarning += () =>
    {
      if (ShouldShowIdleTimeoutWarning())
      {
        serverService.IdleTimeoutWarning(this);
      }
    };

    // Cancels resumption, queued entitlement actions and pending launches. An anonymous login is
    // simply disconnected. Otherwise the entitlement list is shown and SSO is locked. The service
    // is told about the timeout only when a meaningful non-forever application session existed.
    server.IdleTimeout += () =>
    {
      logger.For().Info("Session idle timed out in server {ServerUri}", Uri);

      resumptionMonitor?.CacnelAppResumption();

      CancelEntitlementActions();
      CancelLaunchItemConnect();

      if (IsAnonymousAuthenticated)
      {
        Disconnect(false);
        return;
      }

      // Read before LockSSO, because the Locked handler disconnects non-forever app sessions and
      // could change the answer.
      var hasMeaningfulNonForeverAppSession = HasMeaningfulNonForeverAppSession;

      logger.For().Trace("Publish ShowEntitlementsEvent.");
      eventAggregator?.GetEvent<ShowEntitlementsEvent>()?.Publish(this);

      server.LockSSO();

      if (hasMeaningfulNonForeverAppSession)
      {
        serverService.IdleTimeout(this);
      }
    };

    server.BrokerSessionTimeoutWarning += args =>
    {
      eventAggregator
        .GetEvent<BrokerSessionTimeoutWarningEvent>()
        .Publish(new BrokerSessionTimeoutWarningEventArgs
        {
          Server = this,
          WarningTime = args.RemainingSeconds,
          WarningMessage = args.WarningMessage
        });
    };

    server.BrokerSessionTimeout += warning =>
    {
      serverService
        .ServerTimedOut(this, warning);
    };

    server.SmartCardRemoved += () =>
    {
      serverService
        .SmartCardRemovedConfirm(this);
    };

    server.ShortcutsInstalled += _ =>
    {
      this.logger.LogDebug("Shortcuts are installed for server {ServerUri}.", Uri);
      eventAggregator
        .GetEvent<ShortcutsUpdatedEvent>()
        .Publish(new ShortcutsUpdatedEventArgs { Server = this, IsInstalled = true });
    };

    server.ShortcutsUninstalled += () =>
    {
      eventAggregator
        .GetEvent<ShortcutsUpdatedEvent>()
        .Publish(new ShortcutsUpdatedEventArgs { Server = this, IsInstalled = false });
    };

    // The extensions are saved to the preference before listeners are told about the change.
    server.AppAssociationRegistered += appExtensions =>
    {
      this.logger.LogDebug($"Register AppAssociations succeed for server {Uri}");
      SaveHorizonAppExtensions(appExtensions);
      eventAggregator
        .GetEvent<AppAssociationUpdatedEvent>()
        .Publish(new AppAssociationUpdatedEventArgs
        {
          Server = this,
          IsRegistered = true
        });
    };

    server.AppAssociationUnregistered += appExtensions =>
    {
      this.logger.LogDebug($"Unregister AppAssociations succeed for server {Uri}");
      SaveHorizonAppExtensions(appExtensions);
      eventAggregator
        .GetEvent<AppAssociationUpdatedEvent>()
        .Publish(new AppAssociationUpdatedEventArgs
        {
          Server = this,
          IsRegistered = false
        });
    };

    // The SDK connection is wrapped in SecondaryConnection so that ProceedToConnection can later
    // call Proceed on it.
    server.CertificateError += args =>
    {
      this.eventAggregator.GetEvent<ServerCertificateErrorEvent>()
        .Publish(new ServerCertificateErrorEventArgs
        {
          Server = this,
          Url = args.Url,
          ErrorCode = args.ErrorCode,
          Error = args.ErrorMessage,
          Certificates = args.Certificates,
          SecondaryConnection = new SecondaryConnection(args.Connection)
        });
    };

    server.PartnerAppLaunchRequest += this.PartnerAppLaunchRequestHandler;

    // These are named local functions so the same delegate instances can be attached at Connecting
    // and detached at LoggingOut. Separate lambdas would not be removable.
    void tunnelNetwworkInterrupted(HorizonError error)
    {
      serverService.TunnelNetwworkInterrupted(this, error);
    }

    void tunnelSocketError(HorizonError error)
    {
      serverService.TunnelSocketError(this, error);
    }

    void tunnelDisconnectAndLogOff(HorizonError error)
    {
      serverService.TunnelDisconnectAndLogOff(this, error);
    }

    // The tunnel handlers are attached when each connection starts and detached in the LoggingOut
    // handler below. Disconnect, reconnect-disallowed and general tunnel errors all go to the same
    // disconnect-and-log-off path.
    server.Connecting += () =>
    {
      logger.For().Trace("Add event handlers.");
      server.TunnelNetworkInterrupted += tunnelNetwworkInterrupted;
      server.TunnelSocketError += tunnelSocketError;
      server.TunnelDisconnected += tunnelDisconnectAndLogOff;
      server.TunnelReconnectDisallowed += tunnelDisconnectAndLogOff;
      server.TunnelGeneralError += tunnelDisconnectAndLogOff;
    };

    server.LoggingOut += () =>
    {
      logger.For().Trace("Remove event handlers.");
      server.TunnelNetworkInterrupted -= tunnelNetwworkInterrupted;
      server.TunnelSocketError -= tunnelSocketError;
      server.TunnelDisconnected -= tunnelDisconnectAndLogOff;
      server.TunnelReconnectDisallowed -= tunnelDisconnectAndLogOff;
      server.TunnelGeneralError -= tunnelDisconnectAndLogOff;
    };

    server.NetworkValidationFailed += error =>
    {
      serverService.NetworkValidationFailed(this, error);
    };

    // Opens only absolute http or https URLs. On all three paths the Workspace ONE host is cleared
    // and saved, so a rejected URL also resets it.
    server.TrueSSOUnlockSamlAuthn += args =>
    {
      // Validate the URL the control plane sent us before handing it to the OS shell.
      if (!Uri.TryCreate(args.Url, UriKind.Absolute, out var parsed))
      {
        this.logger.For().Error("Invalid SAML unlock redirect URL received (length={Length}).", args.Url?.Length ?? 0);
        ServerPreference.WorkspaceOneHost = "";
        preference.SaveServer(ServerPreference);
        return;
      }

      if (!Uri.UriSchemeHttps.Equals(parsed.Scheme, StringComparison.OrdinalIgnoreCase)
          && !Uri.UriSchemeHttp.Equals(parsed.Scheme, StringComparison.OrdinalIgnoreCase))
      {
        this.logger.For().Error("Unsupported SAML unlock redirect URL scheme '{Scheme}'.", parsed.Scheme);
        ServerPreference.WorkspaceOneHost = "";
        preference.SaveServer(ServerPreference);
        return;
      }

      // Log only scheme + host + path — query strings may carry SAML relay state or tokens.
      this.logger.For().Info(
        "Opening SAML unlock redirect URL in browser: {Scheme}://{Host}{Path}",
        parsed.Scheme, parsed.Host, parsed.AbsolutePath);

      UriExtensions.Open(parsed, false);
      ServerPreference.WorkspaceOneHost = "";
      preference.SaveServer(ServerPreference);
    };

    return server;
  }

  /// <summary>
  /// The monitor is disposed only when it implements IDisposable, and the field is cleared in
  /// either case.
  /// </summary>
  private void DeleteResumptionMonitor()
  {
    (resumptionMonitor as IDisposable)?.Dispose();
    resumptionMonitor = null;
  }

  /// <summary>
  /// Turns a partner app request into a queued launch action. PCoIP and Unknown become null, so no
  /// protocol is forced. Visibility and USB flags are carried over from the current parametric
  /// preference. The event at the end moves the UI to this server.
  /// </summary>
  private void PartnerAppLaunchRequestHandler(HorizonLaunchRequest request)
  {
    logger.LogDebug("Received launch request for '{Entitlement}' from partner app.", request.EntitlementId);

    HorizonProtocol? protocol = request.Protocol;
    if (protocol == HorizonProtocol.PCoIP)
    {
      logger.For().Warn("PCoIP protocol specified via controller API is not supported and will be discarded.");
    }
    if (protocol == HorizonProtocol.PCoIP || protocol == HorizonProtocol.Unknown)
    {
      protocol = null;
    }

    RequestEntitlementAction(
      new EntitlementLaunchRequest(serverService)
      {
        Entitlement = request.EntitlementId,
        ParametricPreference = new ControllerApiPreference
        {
          DesktopLayout = request.DesktopLayout,
          DesktopProtocol = protocol,
          AppProtocol = protocol,
          SAMLart = request.SAMLArtifact,
          HideClientAfterLaunchSession = ParametricPreference?.HideClientAfterLaunchSession,
          AutoConnectUsbOnStartup = ParametricPreference?.AutoConnectUsbOnStartup,
          AutoConnectUsbOnInsert = ParametricPreference?.AutoConnectUsbOnInsert
        }
      }
    );

    // Notify UI to switch to the server's page.
    eventAggregator.GetEvent<EntitlementRequestEvent>().Publish(this);
  }

  /// <summary>
  /// These session filters are evaluated lazily, on each enumeration of the current Sessions list.
  /// </summary>
  public IEnumerable<ISession> MeaningfulSessions
  {
    get
    {
      return Sessions.Where(s => s.IsMeaningful);
    }
  }

  public bool HasMeaningfulNonForeverAppSession
  {
    get
    {
      return Sessions.Any(s => s.IsMeaningful && s.IsApplication && !s.IsForeverSession);
    }
  }

  /// <summary>
  /// Selects sessions that have a positive forced-logoff delay in minutes.
  /// </summary>
  public IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection
  {
    get
    {
      return Sessions.Where(s => s.LogoffAfterDisconnectMins > 0);
    }
  }

  public bool HasMeaningfulForeverSession
  {
    get
    {
      return Sessions.Where(s => s.IsMeaningful).Any(s => s.IsForeverSession);
    }
  }

  public bool BrokerSessionTimedOutWithForeverSessionExisting
  {
    get
    {
      return brokerSessionTimedOutWithForeverSessionExisting;
    }
    set
    {
      brokerSessionTimedOutWithForeverSessionExisting = value;
    }
  }

  /// <summary>
  /// Includes application-session entitlements that either have remotable assets themselves or have
  /// a tracked session, matched by session id, whose remote context has remotable content.
  /// </summary>
  public IEnumerable<IHorizonEntitlement> MeaningfulApplicationSessions
  {
    get
    {
      return GetEntitlements()
        .Where(entitlement =>
            entitlement.IsApplicationSession
            && (entitlement.HasRemotableAssests || Sessions.Any(s => s.Id == entitlement.SessionId && s.RemoteContext.HasRemotableContent))
        );
    }
  }

  public IEnumerable<ISession> MultiLaunchSessions
  {
    get
    {
      return Sessions.Where(s => s.IsMultiLaunchMode);
    }
  }

  public IList<IHorizonEntitlement> GetEntitlements()
  {
    return HorizonServer.Entitlements;
  }

  public IList<IHorizonEntitlementFolder> GetEntitlementFolders()
  {
    return horizonServer.Value.GetEntitlementFolders();
  }

  public void RefreshEntitlementFolders()
  {
    horizonServer.Value.RefreshEntitlementFolders();
  }

  public bool UpdateEntitlementFolder(
      string oldFolderName,
      string newFolderName,
      string[] entitlementIds,
      uint colorType,
      bool isFavorite)
  {
    return horizonServer.Value.UpdateEntitlementFolder(oldFolderName, newFolderName, entitlementIds, colorType, isFavorite);
  }

  public bool IsEntitlementFoldersEnabled
  {
    get
    {
      return horizonServer.Value.IsEntitlementFoldersEnabled;
    }
  }

  public string EffectiveUrl
  {
    get
    {
      return HorizonServer.EffectiveUrl;
    }
  }

  public IList<IHorizonPluginInfo> Plugins
  {
    get
    {
      return HorizonServer.Plugins;
    }
  }

  public bool StartPluginUpdate(IList<string> ids)
  {
    return HorizonServer.StartPluginUpdate(ids);
  }

  public IHorizonEntitlement LookupEntitlement(string idOrName)
  {
    return HorizonServer.LookupEntitlement(idOrName);
  }

  public IHorizonEntitlement LookupEntitlementwithPattern(string name, string pattern)
  {
    return HorizonServer.LookupEntitlementWithPattern(name, pattern);
  }

  public IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type)
  {
    return HorizonServer.RequireEntitlement(id, name, type);
  }

  /// <summary>
  /// Returns null when no tracked session has the id.
  /// </summary>
  public ISession? LookupSession(string id)
  {
    return Sessions.FirstOrDefault(session => session.Id == id);
  }

  public bool IsAnonymousAuthenticated
  {
    get
    {
      return HorizonServer.IsAnonymousAuthenticated;
    }
  }

  /// <summary>
  /// The setter keeps the current instance when the new value equals it by EqualsTo. It always
  /// replaces a null field.
  /// </summary>
  public SecureString? SamlArtifact
  {
    get
    {
      return samlArtifact;
    }
    set
    {
      if (samlArtifact == null
        || !samlArtifact.EqualsTo(value))
      {
        samlArtifact = value;
      }
    }
  }

  /// <summary>
  /// Workspace ONE access is identified only by a non-empty HorizonId in the parametric preference.
  /// </summary>
  public bool IsWS1Access
  {
    get
    {
      return !string.IsNullOrEmpty(ParametricPreference?.HorizonId);
    }
  }

  public bool IsSamlAuthenticated
  {
    get
    {
      return false;
    }
  }

  /// <summary>
  /// Returns false before the SDK server is first created, without creating it.
  /// </summary>
  public bool IsLoggedIn
  {
    get
    {
      return horizonServer is not null && horizonServer.IsValueCreated && (HorizonServer?.IsLoggedIn ?? false);
    }
  }

  public bool IsHideServerInfo
  {
    get
    {
      return HorizonServer.IsHideServerInfo;
    }
  }

  private bool enforcedLaunchEnabled = true;

  /// <summary>
  /// Setting this to false disposes the scheduler and drops it. Setting it back to true only
  /// changes the flag and does not create a new scheduler.
  /// </summary>
  public bool EnforcedLaunchEnabled
  {
    get
    {
      return enforcedLaunchEnabled;
    }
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

  public bool HasPendingLaunch
  {
    get
    {
      return HorizonServer.HasPendingLaunch;
    }
  }

  public bool IsResumingFromWakeUpUnderProgress
  {
    get
    {
      return HorizonServer.IsResumingFromWakeUpUnderProgress;
    }
  }

  public bool IsLaunchingFailed
  {
    get
    {
      return HorizonServer.IsLaunchingFailed;
    }
  }

  public bool IsDeleteServer
  {
    get
    {
      return HorizonServer.IsDeleteServer;
    }
    set
    {
      HorizonServer.IsDeleteServer = value;
    }
  }

  public string? WorkspaceOneHostname
  {
    get
    {
      return HorizonServer.WorkspaceOneHostname;
    }
    private set
    {
      HorizonServer.WorkspaceOneHostname = value;
    }
  }

  /// <summary>
  /// Pre-launch is refused for URI launches, for unattended, non-interactive and
  /// shortcut-install-then-quit startup, and for anonymous logins.
  /// </summary>
  public bool IsPreLaunchAllowed
  {
    get
    {
      return ParametricPreference?.ParametricType != ParametricType.URI &&
        !startupMode.Unattended &&
        !startupMode.NonInteractive &&
        !startupMode.InstallShortcutsThenQuit &&
        !IsAnonymousAuthenticated;
    }
  }

  /// <summary>
  /// A group policy value settles the question by itself. Without one, any of three preferences
  /// turns it on. For example, auto-connecting a desktop with no default desktop name gives true.
  /// </summary>
  public bool SingleAutoConnectEnabled
  {
    get
    {
      return
        groupPolicies.SingleAutoConnect ?? (preference.AutoConnectWhenOnlyOneEntitlement || ParametricPreference?.SingleAutoConnect == true || (preference.AutoConnectDesktop && string.IsNullOrEmpty(preference.DefaultDesktopName)));
    }
  }

  public bool GetStuffBackConfirmed { get; set; } = false;


  public ApplicationReconnectBehavior AppReconnectBehavior
  {
    get
    {
      // Computed on each read from the user preference, group policy and the current parametric
      // preference.
      return Extensions.AppReconnectBehaviorExtensions.CalculateAppReconnectBehavior(preference, groupPolicies, ParametricPreference);
    }
  }

  public IApplicationResumptionMonitor? ApplicationResumptionMonitor
  {
    get
    {
      return resumptionMonitor;
    }
  }

  public bool IsWs1Mode
  {
    get
    {
      return HorizonServer.IsWs1Mode;
    }
  }

  public bool IsReauthAvailable
  {
    get
    {
      return true;
    }
  }

  public string SignedInUPN
  {
    get
    {
      return cachedSignedInUPN ?? HorizonServer.SignedInUser;
    }
  }

  public string SignedInUserName
  {
    get
    {
      return cachedSignedInUserName ?? HorizonServer.SignedInUserName;
    }
  }

  public bool HasDesktopSession
  {
    get
    {
      return Sessions.Any(s => s.IsDesktop);
    }
  }

  public IList<string> GetFavoriteList()
  {
    return HorizonServer.Favorites;
  }

  public void SetFavoriteList(IList<string> favoriteList)
  {
    // ToList gives the SDK its own copy of the caller's list.
    HorizonServer.Favorites = favoriteList.ToList();
  }

  /// <summary>
  /// Stored as a string user preference on the SDK server. PCoIP is dropped when read, giving null,
  /// and ignored when written. Writing null stores the empty string from Nullable.ToString.
  /// </summary>
  public HorizonProtocol? GlobalPreferredProtocol
  {
    get
    {
      var first = HorizonServer.GetUserPreference("globalPreferredProtocol")?.ParseProtocol();
      if (first == HorizonProtocol.PCoIP)
      {
        logger.For().Warn("Stored global app protocol preference is PCoIP which is no longer supported. It will be discarded.");
        return null;
      }
      return first;
    }
    set
    {
      if (value == HorizonProtocol.PCoIP)
      {
        logger.For().Warn("Attempt to set global preferred protocol to PCoIP which is no longer supported. It will be discarded.");
        return;
      }
      HorizonServer.SetUserPreference("globalPreferredProtocol", value.ToString());
    }
  }

  public string LastUsedViewType
  {
    get
    {
      return HorizonServer.GetUserPreference("lastUsedViewType");
    }
    set
    {
      HorizonServer.SetUserPreference("lastUsedViewType", value);
    }
  }

  public string LastUsedDesktop
  {
    get
    {
      return HorizonServer.GetUserPreference("lastUsedDesktop");
    }
  }

  /// <summary>
  /// Set by RequestLaunch from group policy, then the parametric preference or the user preference.
  /// </summary>
  public bool HideClientAfterLaunchSession { get; private set; }

  public string Guid
  {
    get
    {
      return HorizonServer.Guid;
    }
  }

  public bool StartFileInstallation(IList<string> ids)
  {
    return HorizonServer.StartPluginUpdate(ids);
  }

  /// <summary>
  /// Forced private mode or the per-server option turns on automatic sign-out, but never for
  /// Workspace ONE access.
  /// </summary>
  private bool AutoSignOutWhenDisconnecting
  {
    get
    {
      return ((groupPolicies.ForcePrivateMode == true) || ServerPreference.AutoSignOutWhenDisconnecting)
             && !IsWS1Access;
    }
  }

  /// <summary>
  /// Does nothing if the SDK server was never created. It resets connection state, stops the
  /// scheduler and cancels queued actions, clears secrets and the refresh token, and saves the
  /// preference only if it is already stored. It then disconnects, signing out when asked to or
  /// when automatic sign-out applies.
  /// </summary>
  public void Disconnect(bool signOut = false)
  {
    if (!horizonServer.IsValueCreated) return;

    logger.For().Info("{uri} is disconnecting...", Uri);
    ServerConnection = new ServerConnection();
    entitlementActionScheduler?.Stop();
    entitlementActionScheduler?.CancelAll();
    ParametricPreference?.ClearSensitiveInfo();
    ServerPreference.LastRefreshToken = null;
    if (preference.FindServer(Uri) != null)
    {
      preference.SaveServer(ServerPreference);
    }
    clientVersionRestrictionWarned = false;
    shortcutsEmitter = null;
    HorizonServer.Disconnect(AutoSignOutWhenDisconnecting || signOut);
  }

  /// <summary>
  /// The confirmation flag is set before the unlock starts.
  /// </summary>
  public void GetStuffBack()
  {
    GetStuffBackConfirmed = true;
    HorizonServer.UnlockSSO();
  }

  /// <summary>
  /// Writes launch settings onto the entitlement. Applications get protocol, multi-monitor bounds,
  /// multi-launch mode and USB options from the server and farm preferences. Desktops also get
  /// layout, resolution, monitor selection and window size. Those desktop settings are also
  /// recorded for OnSessionCreated.
  /// </summary>
  private void PrepareLaunch(IHorizonEntitlement entitlement, IParametricPreference? parametricPreference)
  {
    if (entitlement.IsApplication || entitlement.IsApplicationSession)
    {
      var appProtocol = serverPreference.AppPreferredProtocol;
      if (appProtocol == HorizonProtocol.PCoIP)
      {
        logger.For().Warn("Stored app protocol preference is PCoIP which is no longer supported. It will be discarded.");
        appProtocol = null;
      }

      if (entitlement.SupportedProtocols?.Length == 0)
      {
        logger.For().Warn("Entitlement {EntitlementId} has no supported protocols after broker negotiation. The server may only support PCoIP which is no longer supported by this client.",
                    entitlement.Id);
      }

      // The protocol is chosen from three candidates: the parametric app protocol, the stored
      // per-server protocol with PCoIP removed, and the global preference.
      entitlement.SetProtocol(parametricPreference?.AppProtocol, appProtocol, GlobalPreferredProtocol);

      entitlement.DesktopLayout = HorizonDesktopLayout.MultiMonitor;
      // Applications always launch as multi-monitor, sized to the bounds of the app monitors from
      // the preference. The list of monitors is validated first.
      entitlement.ViewSize = monitorService.GetBounds(preference.AppSelectedMonitors).Size.ToHorizonSize();
      entitlement.Monitors = monitorService.ValidateMonitors(preference.AppSelectedMonitors);

      var farm = serverPreference.GetFarm(entitlement.OriginId);

      // The farm's stored multi-launch choice applies only when the entitlement allows it to
      // change and the farm has a value.
      if (entitlement.IsMultiLaunchChangeAllowed())
      {
        if (farm?.GetMultiSessionEnabled(entitlement.Id) is {} multiLaunch)
        {
          entitlement.IsMultiLaunchMode = multiLaunch;
        }
      }

      entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup ?? parametricPreference?.AutoConnectUsbOnStartup ?? farm.AutoConnectUsbOnStartup;
      entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert ?? parametricPreference?.AutoConnectUsbOnInsert ?? farm.AutoConnectUsbOnInsert;

      // A custom USB device list is used only when the feature is on and no level forces
      // auto-connect for everything. For example, with no policy, no parametric value and the farm
      // option off, the farm's list is applied; otherwise the list is cleared with null.
      if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList)
          && groupPolicies.AutoConnectUsbOnStartup == null
          && parametricPreference?.AutoConnectUsbOnStartup == null
          && !farm.AutoConnectUsbOnStartup)
      {
        entitlement.SetAutoConnectUsbDevicesOnStartup(farm.AutoConnectUsbDevicesOnStartup);
      }
      else
      {
        entitlement.SetAutoConnectUsbDevicesOnStartup(null);
      }

      if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList)
          && groupPolicies.AutoConnectUsbOnInsert == null
          && parametricPreference?.AutoConnectUsbOnInsert == null
          && !farm.AutoConnectUsbOnInsert)
      {
        entitlement.SetAutoConnectUsbDevicesOnInsert(farm.AutoConnectUsbDevicesOnInsert);
      }
      else
      {
        entitlement.SetAutoConnectUsbDevicesOnInsert(null);
      }
      return;
    }

    var desktop = serverPreference.GetDesktop(entitlement.Id);
    // The layout is taken from group policy, then the parametric preference, then the stored
    // desktop setting.
    var desktopLayout = groupPolicies.DesktopLayout ?? parametricPreference?.DesktopLayout ?? desktop.DesktopLayout;

    // A locked size fixes the remote resolution. The local view size is scaled by the last
    // monitor's scaling, or the primary monitor's when that index is not available.
    if (groupPolicies.LockedScreenSize is { } lockedSize)
    {
      entitlement.ViewSize = new HorizonSize(lockedSize.Width, lockedSize.Height).Scale(monitorService.AtOrPrimary(desktop.LastMonitorIndex).Scaling);
      entitlement.RemoteResolution = new HorizonSize(lockedSize.Width, lockedSize.Height);
      entitlement.RemoteSystemDPI = desktop.RemoteSystemDPI;
    }
    else if (groupPolicies.AllowResolutionDpiSync == true)
    {
      // With resolution and DPI sync allowed, the entitlement's preferred values are used instead
      // of the stored ones.
      entitlement.RemoteResolution = entitlement.PreferredRemoteResolution;
      entitlement.RemoteSystemDPI = entitlement.PreferredRemoteSystemDPI;
    }
    else
    {
      entitlement.RemoteResolution = new HorizonSize(desktop.ResolutionWidth, desktop.ResolutionHeight);
      entitlement.RemoteSystemDPI = desktop.RemoteSystemDPI;
    }

    // launchDesktopLayout is the client-side layout that sessions receive. desktopLayout is then
    // recomputed as the value sent to the SDK.
    var launchDesktopLayout = desktopLayout;

    // If neither policy nor parametric preference forces a windowed layout and monitors were
    // passed, the layout becomes FullscreenSelected. For example, monitors 0 and 1 with no layout
    // give FullscreenSelected.
    var monitor = groupPolicies.DesktopLayout ?? parametricPreference?.DesktopLayout;
    if (monitor is not (HorizonDesktopLayout.Maximized or HorizonDesktopLayout.WindowSmall or HorizonDesktopLayout.Windowed))
    {
      // CLI, URI: Monitors should have not-null not-empty value
      if (parametricPreference?.Monitors is { Count: > 0 })
      {
        launchDesktopLayout = HorizonDesktopLayout.FullscreenSelected;
      }
    }

    // Collaboration desktops don't support spanning or Selected Display Multi-monitors.
    // Downgrade these multi-monitor layouts to Current Display to avoid rendering issues.
    if (entitlement.IsCollaboration)
    {
      if (launchDesktopLayout == HorizonDesktopLayout.FullscreenSelected ||
          launchDesktopLayout == HorizonDesktopLayout.MultiMonitor ||
          launchDesktopLayout == HorizonDesktopLayout.Fullscreen)
      {
        launchDesktopLayout = HorizonDesktopLayout.FullscreenSingle;
      }
    }

    // Converts the client layout to the SDK's layout value before the adjustments below.
    desktopLayout = (HorizonDesktopLayout)HorizonDesktopDisplay.ToHzDesktopLayout(launchDesktopLayout);

    if (launchDesktopLayout == HorizonDesktopLayout.FullscreenSelected)
    {
      // ALL_MONITORS is not supported in 8.18.0 GA, use FULLSCREEN_MULTI_MONITOR instead.
      desktopLayout = HorizonDesktopLayout.MultiMonitor;
    }

    // A monitor list is kept only for FullscreenSelected, taken from the parametric preference or
    // else from the stored selection. Every other layout starts from an empty list.
    var selectedMonitors = launchDesktopLayout != HorizonDesktopLayout.FullscreenSelected
                           ? new List<int>()
                           : parametricPreference?.Monitors ?? desktop.SelectedMonitors;

    if (launchDesktopLayout == HorizonDesktopLayout.FullscreenSelected)
    {
      // Multi-monitor mode. Only valid monitors are kept.
      selectedMonitors = monitorService.ValidateMonitors(selectedMonitors);
      // Example: if monitors 0 and 1 both remain valid, the SDK gets MultiMonitor. A single valid
      // monitor, or none, gives Fullscreen.
      desktopLayout = selectedMonitors.Count > 1 ? HorizonDesktopLayout.MultiMonitor : HorizonDesktopLayout.Fullscreen;
    }
    else if (launchDesktopLayout == HorizonDesktopLayout.FullscreenSingle)
    {
      // Current monitor mode. The primary monitor is used.
      selectedMonitors = new List<int>() { monitorService.Primary.Index };
    }

    var protocol = desktop.Protocol;
    if (protocol == HorizonProtocol.PCoIP)
    {
      logger.For().Warn("Stored desktop protocol preference for entitlement {EntitlementId} is PCoIP which is no longer supported. It will be discarded.", entitlement.Id);
      protocol = null;
    }

    if (entitlement.SupportedProtocols?.Length == 0)
    {
      logger.For().Warn("Entitlement {EntitlementId} has no supported protocols after broker negotiation. The server may only support PCoIP which is no longer supported by this client.",
                  entitlement.Id);
    }

    // The protocol comes from the parametric desktop protocol, then the stored protocol with PCoIP
    // removed, then the entitlement's default.
    entitlement.SetProtocol(parametricPreference?.DesktopProtocol ?? protocol ?? entitlement.DefaultProtocol);

    entitlement.DesktopLayout = desktopLayout;

    logger.For().Info("Mapping desktoplayout for SDK, {dektoplayoutBeforeAdjust} -> {desktopLayout}", launchDesktopLayout, desktopLayout);

    // Keyed by entitlement id. OnSessionCreated looks the entry up by session id.
    pendingLaunchMonitors[entitlement.Id] = selectedMonitors;
    entitlement.Monitors = selectedMonitors;

    // A layout is recorded only when group policy, the parametric preference or a monitor list
    // forced it. Otherwise the new session gets no launch layout.
    if (groupPolicies.DesktopLayout != null || parametricPreference?.DesktopLayout != null
      || (parametricPreference?.Monitors is { Count: > 0 }))
    {
      pendingLaunchLayouts[entitlement.Id] = launchDesktopLayout;
    }

    // Same rule as for applications, with the stored desktop settings in place of the farm.
    entitlement.AutoConnectUsbOnStartup = groupPolicies.AutoConnectUsbOnStartup ?? parametricPreference?.AutoConnectUsbOnStartup ?? desktop.AutoConnectUsbOnStartup;
    entitlement.AutoConnectUsbOnInsert = groupPolicies.AutoConnectUsbOnInsert ?? parametricPreference?.AutoConnectUsbOnInsert ?? desktop.AutoConnectUsbOnInsert;

    if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList)
        && groupPolicies.AutoConnectUsbOnStartup == null
        && parametricPreference?.AutoConnectUsbOnStartup == null
        && !desktop.AutoConnectUsbOnStartup)
    {
      entitlement.SetAutoConnectUsbDevicesOnStartup(desktop.AutoConnectUsbDevicesOnStartup);
    }
    else
    {
      entitlement.SetAutoConnectUsbDevicesOnStartup(null);
    }

    if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList)
        && groupPolicies.AutoConnectUsbOnInsert == null
        && parametricPreference?.AutoConnectUsbOnInsert == null
        && !desktop.AutoConnectUsbOnInsert)
    {
      entitlement.SetAutoConnectUsbDevicesOnInsert(desktop.AutoConnectUsbDevicesOnInsert);
    }
    else
    {
      entitlement.SetAutoConnectUsbDevicesOnInsert(null);
    }

    // With a locked size, the view size was already set above and is left alone.
    if (groupPolicies.LockedScreenSize == null)
    {
      // Example: with layout memory on and a last windowed size of 1280 by 800, that size is used.
      // A zero width or height falls back to the custom size.
      HorizonSize size = parametricPreference?.HorizonSize
        ?? (desktop.RememberDesktopLayoutEnabled && desktop.LastWindowedWidth > 0 && desktop.LastWindowedHeight > 0
          ? new HorizonSize(desktop.LastWindowedWidth, desktop.LastWindowedHeight)
          : new HorizonSize(desktop.CustomWidth, desktop.CustomHeight));

      // Multi-monitor layouts without a usable monitor selection are sized as plain Fullscreen.
      // The layout was recorded earlier, so this only affects the size.
      if (!(launchDesktopLayout == HorizonDesktopLayout.FullscreenSelected
            && selectedMonitors is { Count: > 0 }))
      {
        if (launchDesktopLayout == HorizonDesktopLayout.FullscreenSelected
            || launchDesktopLayout == HorizonDesktopLayout.MultiMonitor
            || launchDesktopLayout == HorizonDesktopLayout.FullscreenSingle)
        {
          launchDesktopLayout = HorizonDesktopLayout.Fullscreen;
        }
      }

      entitlement.ViewSize = CalcDesktopDisplaySize(desktop.LastMonitorIndex, launchDesktopLayout, size, selectedMonitors);
    }
  }

  /// <summary>
  /// Returns false for a null entitlement, and also when SSO has to be unlocked first. In that case
  /// the launch is queued at high priority to run after the unlock. Otherwise parametric secrets
  /// are cleared and the SDK launch result is returned.
  /// </summary>
  public bool RequestLaunch(IHorizonEntitlement entitlement, IParametricPreference? parametricPreference)
  {
    if (entitlement == null)
    {
      logger.For().Warn("The entitlement is null");
      return false;
    }

    logger.For().Debug("Launching {Entitlement}", entitlement.Name);

    HideClientAfterLaunchSession = groupPolicies.HideClientAfterLaunchSession ?? (parametricPreference?.HideClientAfterLaunchSession == true || preference.HideClientAfterLaunchSession);
    if (HideClientAfterLaunchSession)
    {
      logger.For().Trace("Hide client after launch session: GPO={0}, parametric preference={1}, user preference={2}.", groupPolicies.HideClientAfterLaunchSession, parametricPreference?.HideClientAfterLaunchSession, preference.HideClientAfterLaunchSession);
    }

    PrepareLaunch(entitlement, parametricPreference);

    // The artifact is handed over as plain text and then cleared, so it serves one launch only.
    HorizonServer.SAMLArtifact = SamlArtifact?.ToPlainString() ?? string.Empty;
    SamlArtifact?.Clear();

    if (HorizonServer.UnlockSSO())
    {
      eventAggregator.GetEvent<ServerUnlockingEvent>().Publish(this);
      RequestEntitlementAction(
        new EntitlementLaunchRequest(this.serverService)
        {
          Entitlement = entitlement.Id,
          HighPriority = true,
          ParametricPreference = parametricPreference
        }
      );
      return false;
    }

    parametricPreference?.ClearSensitiveInfo();
    return Launch(entitlement);
  }

  public bool Launch(IHorizonEntitlement entitlement)
  {
    logger.For().Debug("Start launching {Entitlement} with {Protocol}.", entitlement.Name, entitlement.PreferredProtocol.ToString());

    return HorizonServer.Launch(entitlement);
  }

  /// <summary>
  /// Pre-launch uses only stored preferences, with no parametric overrides.
  /// </summary>
  public bool RequestPreLaunch(IHorizonEntitlement entitlement)
  {
    PrepareLaunch(entitlement, null);
    return HorizonServer.PreLaunch(entitlement);
  }

  public void CancelLaunchItemConnect(bool canExitClient = true)
  {
    HorizonServer.CancelLaunchItemConnect();
    this.serverService.EntitlementLaunchCancelled(this, canExitClient);
  }

  public void RetryLaunch()
  {
    HorizonServer.RetryLaunch();
  }

  /// <summary>
  /// Convert to real window size to display.
  /// </summary>
  /// <param name="monitorIndex">0-based on the screen, used to obtain scaling parameter</param>
  /// <param name="desktopLayout">screen layout mode</param>
  /// <param name="desktopSize">The desired size of a single screen in Fixed Size mode in dip</param>
  private HorizonSize CalcDesktopDisplaySize(
    int                    monitorIndex,
    HorizonDesktopLayout   desktopLayout,
    HorizonSize            desktopSize,
    IList<int>?            selectedMonitors
  )
  {
    // The monitor is looked up by index, or the primary one is used. Small and large windowed
    // sizes come from system parameters, Windowed scales the DIP size by the monitor's scaling,
    // Fullscreen uses that monitor's bounds, and any other layout uses the combined bounds of the
    // selected monitors.
    var monitor = monitorService.AtOrPrimary(monitorIndex);

    return desktopLayout switch
    {
      HorizonDesktopLayout.WindowSmall   => SystemParameters.Current.GetWindowSmallDisplaySize(monitor).ToHorizonSize(),
      HorizonDesktopLayout.Maximized     => SystemParameters.Current.GetWindowLargeDisplaySize(monitor).ToHorizonSize(),
      HorizonDesktopLayout.Windowed      => desktopSize.Scale(monitor.Scaling),
      HorizonDesktopLayout.Fullscreen    => monitor.Bounds.Size.ToHorizonSize(),
      _                                  => monitorService.GetBounds(selectedMonitors).Size.ToHorizonSize()
    };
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
    // Parametric secrets are cleared before the password is handed to the SDK.
    ParametricPreference?.ClearSensitiveInfo();
    return HorizonServer.SubmitKioskWindowsPassword(user, password, domain);
  }

  public bool SubmitWindowsPassword(string user, SecureString password, string domain)
  {
    // Recorded so that the LoggedIn handler can remember the user and domain.
    ServerConnection.UserName = user;
    ServerConnection.DomainName = domain;

    // In non-interactive mode, parametric preferences should be retained because they are
    // required to relaunch entitlements.
    // startupMode.NonInteractive == false => Interactive mode
    // startupMode.NonInteractive == true  => Non-interactive mode
    if (startupMode.NonInteractive == false)
    {
      // In interactive mode the parametric secrets are cleared here. Non-interactive mode keeps
      // them for relaunching.
      ParametricPreference?.ClearSensitiveInfo();
    }
    return HorizonServer.SubmitWindowsPassword(user, password, domain);
  }

  public bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirm)
  {
    return HorizonServer.SubmitWindowsPasswordChange(user, oldPassword, newPassword, confirm);
  }

  public bool SubmitSecurIdPasscode(string user, SecureString passcode)
  {
    // Recorded for the RSA user name that LoggedIn and AuthenticationRequired save.
    ServerConnection.RsaUserName = user;
    return HorizonServer.SubmitSecurIDPasscode(user, passcode);
  }

  public bool SubmitSecurIdNextTokencode(SecureString nextTokencode)
  {
    return HorizonServer.SubmitSecurIDNextPasscode(nextTokencode);
  }

  public bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin)
  {
    return HorizonServer.SubmitSecurIDPinChange(newPin, confirmPin);
  }

  public bool SubmitAnonymousLogin(string user)
  {
    return HorizonServer.SubmitAnonymousLogin(user);
  }

  public bool SubmitCertificateAuth(IHorizonCertificateObject cert)
  {
    return HorizonServer.SubmitCertificateAuth(cert);
  }

  public bool SubmitSmartCardAuth(IHorizonCertificateObject cert, SecureString pin, string usernameHint)
  {
    return HorizonServer.SubmitSmartCardAuth(cert, pin, usernameHint);
  }

  public bool RequestAuthUrl(string redirectUrl, string tenantDomain)
  {
    return HorizonServer.RequestAuthUrl(redirectUrl, tenantDomain);
  }

  public bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version)
  {
    // The tenant domain is recorded so that LoggedIn can remember it as the last domain.
    ServerConnection.DomainName = tenantDomain;
    return HorizonServer.SubmitOAuthCode(code, tenantDomain, redirectUri);
  }

  public bool SubmitOAuthRefreshToken(SecureString? token, string tenantDomain)
  {
    ServerConnection.DomainName = tenantDomain;
    return HorizonServer.SubmitOAuthRefreshToken(token, tenantDomain);
  }

  public void RevokeOta(SecureString? ota)
  {
    // A null or empty OTA is ignored. Otherwise it is revoked, logged only in masked form and then
    // cleared.
    if (ota?.Length > 0)
    {
      HorizonServer.RevokeOta(ota);
      logger.For().Trace("The OTA {Ota} is revoked.", SecureStringExtensions.ToPlainString(ota).MaskMiddle(4, "****"));
      ota.Clear();
    }
  }

  public void RequestEntitlementAction(IEntitlementAction request)
  {
    // Only cancel the pending launch if the new request is also a launch action to avoid
    // premature cancellation of unrelated entitlements.
    if (request is EntitlementLaunchRequest && IsLaunchingFailed)
    {
      CancelLaunchItemConnect(false);
    }

    logger.For().Info(
      "Request action {Action} for '{Entitlement}' on '{ServerUri}'",
      request.GetType().Name,
      request.Entitlement,
      this.Uri);

    // With no scheduler, the action is only logged and not queued.
    entitlementActionScheduler?.RequestAction(request);
  }

  public void CancelEntitlementActions()
  {
    logger.For().Debug("Cancel all entitlement actions on '{ServerUri}'.", this.Uri);
    entitlementActionScheduler?.CancelAll();
  }

  public void ProcessEntitlementRequest()
  {
    logger.For().Debug("Process entitlement request on '{ServerUri}'.", this.Uri);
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

  public void InstallShortcuts(bool allowSubfolders)
  {
    logger.For().Debug("Install shortcuts for server {Uri}", Uri);
    HorizonServer.InstallShortcuts(allowSubfolders);
  }

  public void InstallShortcutsAsync(bool allowSubfolders)
  {
    logger.For().Debug("Install shortcuts async for server {Uri}", Uri);
    HorizonServer.InstallShortcutsAsync(allowSubfolders);
  }

  public void UninstallShortcuts()
  {
    logger.For().Debug("Uninstall shortcuts for server {Uri}", Uri);
    HorizonServer.UninstallShortcuts();
  }

  public void UninstallShortcutsAsync()
  {
    logger.For().Debug("Uninstall shortcuts async for server {Uri}", Uri);
    HorizonServer.UninstallShortcutsAsync();
  }

  /// <summary>
  /// The prompt flag is cleared whatever the answer. Installation starts asynchronously, without
  /// subfolders, only when the user allowed it.
  /// </summary>
  public void UserConfirmedShortcutsInstall(bool allowed)
  {
    ServerPreference.InstallShortcutEnabled = allowed;
    ServerPreference.InstallShortcutPrompt = false;

    if (allowed)
    {
      InstallShortcutsAsync(false);
    }
  }

  /// <summary>
  /// The in-memory preference is always updated. It is saved only when this server is already
  /// stored.
  /// </summary>
  private void SaveHorizonAppExtensions(HorizonAppExtensions appExtensions)
  {
    // Save AppExtensions for current server URL to preference
    serverPreference.FileRedirection = appExtensions;
    if (preference?.FindServer(Uri) != null)
    {
      preference.SaveServer(serverPreference);
    }
  }

  public void RegisterAppAssociations()
  {
    // Skipped when client drive redirection is disabled, with group policy overriding the
    // preference, or when policy disables file redirection. Registration also needs file
    // redirection enabled for this server and attended startup. The async variant below follows
    // the same rules.
    if ((groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) || groupPolicies.DisableFileRedirection == true)
    {
      return;
    }

    if (serverPreference.IsFileRedirEnabled && !startupMode.Unattended)
    {
      this.logger.LogDebug($"Register AppAssociations for server {Uri}");
      HorizonServer.RegisterAppAssociations(serverPreference.FileRedirection);
    }
  }

  public void RegisterAppAssociationsAsync()
  {
    if ((groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) || groupPolicies.DisableFileRedirection == true)
    {
      return;
    }

    if (serverPreference.IsFileRedirEnabled && !startupMode.Unattended)
    {
      this.logger.LogDebug($"Register AppAssociations async for server {Uri}");
      HorizonServer.RegisterAppAssociationsAsync(serverPreference.FileRedirection);
    }
  }

  /// <summary>
  /// Unregistering has no policy checks; it always uses the stored extensions.
  /// </summary>
  public void UnregisterAppAssociations()
  {
    this.logger.LogDebug($"Unregister AppAssociations for server {Uri}");
    HorizonServer.UnregisterAppAssociations(serverPreference.FileRedirection);
  }

  public void UnregisterAppAssociationsAsync()
  {
    this.logger.LogDebug($"Unregister AppAssociations async for server {Uri}");
    HorizonServer.UnregisterAppAssociationsAsync(serverPreference.FileRedirection);
  }

  /// <summary>
  /// The refresh is queued through the scheduler and the UI is told at once; the refresh itself
  /// runs when the scheduler processes it.
  /// </summary>
  public void RequestRefreshLaunchItemList(bool forcibly)
  {
    entitlementActionScheduler?.RequestAction(new EntitlementRefreshRequest(forcibly));
    eventAggregator.GetEvent<EntitlementRefreshEvent>().Publish(this);
  }

  public void RefreshLaunchItemList()
  {
    HorizonServer.RefreshLaunchItemList();
  }

  /// <summary>
  /// Cancels resumption and requests a forced refresh on every call. It then starts a reset only if
  /// none is in progress, setting the flag before the reset begins.
  /// </summary>
  public void ResetAllApplicationSessions()
  {
    resumptionMonitor?.CacnelAppResumption();
    RequestRefreshLaunchItemList(true);

    resetApplicationEmitter ??= new ResetApplicationSessionEmitter(eventAggregator, logger);
    if (resetApplicationEmitter.IsInProcess)
    {
      return;
    }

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
  /// When this is not a re-authentication (null or false), the client is brought to the foreground
  /// and disconnected. When it is, the session is kept: queued actions, launches and the SSO unlock
  /// are cancelled, and listeners are told.
  /// </summary>
  public void CancelLogin(bool? isReAuthentication)
  {
    AuthenticationCanceled();
    if (isReAuthentication != true)
    {
      serverService.IsBackground = false;
      Disconnect(false);
    }
    else
    {
      entitlementActionScheduler?.CancelAll(true);
      logger.For().Debug("The entitlement actions are also canceled because of the re-auth is canceled.");
      CancelLaunchItemConnect(false);
      HorizonServer.CancelUnlockSSO();
      eventAggregator.GetEvent<ServerReAuthCanceledEvent>().Publish(this);
      serverService.Cancelled();
    }
  }

  /// <summary>
  /// The service is told that the connection is continuing. A null connection, or a Proceed that
  /// returns false, disconnects.
  /// </summary>
  public void ProceedToConnection(ISecondaryConnection? secondaryConnection)
  {
    serverService.Connecting(this);
    if (secondaryConnection == null || !secondaryConnection.Proceed())
    {
      Disconnect(false);
    }
  }

  public void UnlockDesktop(string session, string ticket, SecureString secret)
  {
    HorizonServer.UnlockDesktop(session, ticket, secret);
  }

  public bool InitiateSamlUnlock(string session, SecureString ticket)
  {
    return HorizonServer.InitiateSamlUnlock(session, ticket);
  }

  /// <summary>
  /// Duplicate ids are ignored. The SDK receives the same list instance after every change.
  /// </summary>
  public void AddShadowSession(string sessionId)
  {
    if (this.shadowSessions == null)
    {
      this.shadowSessions = new List<string>();
    }
    if (!this.shadowSessions.Contains(sessionId))
    {
      this.shadowSessions.Add(sessionId);
    }

    HorizonServer.CollaborationSessions = this.shadowSessions;
  }

  public void RemoveShadowSession(string sessionId)
  {
    this.shadowSessions?.Remove(sessionId);

    // If no shadow session was ever added, this passes null to the SDK.
    HorizonServer.CollaborationSessions = this.shadowSessions;
  }

  public bool ContainsShadowSession(string sessionId)
  {
    return this.shadowSessions?.Contains(sessionId) ?? false;
  }

  public void RequestGetAuthStatus()
  {
    HorizonServer.RequestGetAuthStatus();
  }

  public IList<IHorizonPluginInfo> GetPlugins() => HorizonServer.Plugins;

  /// <summary>
  /// Applies and removes the pending layout and monitors for desktop sessions whose id matches. It
  /// then tracks the session, updates the recent-session record when that policy is on and
  /// announces the new session. Application sessions never use the pending entries.
  /// </summary>
  public void OnSessionCreated(ISession session)
  {
    if (session.IsDesktop && pendingLaunchLayouts.TryGetValue(session.Id, out var layout))
    {
      session.LaunchDesktopLayout = layout;
      pendingLaunchLayouts.Remove(session.Id);
    }

    if (session.IsDesktop && pendingLaunchMonitors.TryGetValue(session.Id, out var monitors))
    {
      session.LaunchSelectedMonitors = monitors;
      pendingLaunchMonitors.Remove(session.Id);
    }

    Sessions.Add(session);

    if (groupPolicies.UrlRedirToConnectedAgent.GetValueOrDefault())
    {
      logger.For().Debug("UpdateRecentSessionConnection called on adding session");
      UpdateRecentSessionConnection(session, false);
    }
    eventAggregator.GetEvent<SessionCreatedEvent>().Publish(this);
  }
}
