/*
 * Represents one connection server and the client lifecycle against it: connecting,
 * authenticating, listing entitlements, launching them into sessions, and logging out or
 * disconnecting. Events report connection, authentication, launch, tunnel, broker, timeout and
 * wake-up outcomes, and most failure events carry a HorizonError. Methods submit credentials,
 * launch and manage entitlements and desktops, and configure shortcuts, app associations, folders
 * and plugins. Passwords, PINs, passcodes and tokens are passed as SecureString, as is the exposed
 * RefreshToken. IHorizonFactory.CreateServer builds a server from a Uri, and it is released
 * through IDisposable.
 */
using System;
using System.Collections.Generic;

namespace Horizon.Client.SDK;

public interface IHorizonServer : IDisposable
{
    event HorizonEventHandler<HorizonLaunchRequest> PartnerAppLaunchRequest;

    event HorizonEventHandler AuthStatusUpdated;

    /// <summary>
    /// This and the following Tunnel error events all carry a HorizonError, as do the BrokerError
    /// events below.
    /// </summary>
    event HorizonEventHandler<HorizonError> TunnelGeneralError;

    event HorizonEventHandler<HorizonError> TunnelReconnectDisallowed;

    event HorizonEventHandler<HorizonError> TunnelSocketError;

    event HorizonEventHandler<HorizonError> TunnelNetworkInterrupted;

    event HorizonEventHandler<HorizonError> TunnelDisconnected;

    /// <summary>
    /// Carries an IHorizonCertificateError rather than a HorizonError.
    /// </summary>
    event HorizonEventHandler<IHorizonCertificateError> CertificateError;

    event HorizonEventHandler<HorizonAppExtensions> AppAssociationUnregistered;

    event HorizonEventHandler<HorizonAppExtensions> AppAssociationRegistered;

    event HorizonEventHandler<HorizonShortcuts> ShortcutsInstalled;

    event HorizonEventHandler ShortcutsUninstalled;

    event HorizonEventHandler<HorizonError> ErrorCodeMonitor;

    event HorizonEventHandler<HorizonError> ErrorGeneral;

    event HorizonEventHandler<HorizonError> ErrorWarning;

    event HorizonEventHandler<HorizonError> BrokerErrorNotInCompliance;

    event HorizonEventHandler<HorizonError> BrokerErrorNotEntitled;

    event HorizonEventHandler<HorizonError> BrokerErrorNotAuthenticated;

    event HorizonEventHandler<HorizonError> BrokerErrorKillSession;

    event HorizonEventHandler<HorizonError> BrokerErrorConfiguration;

    event HorizonEventHandler<HorizonLaunchRetryInfo> LaunchRetry;

    event HorizonEventHandler<HorizonSwitchProtocolInfo> LaunchSwitchProtocol;

    /// <summary>
    /// The ResumingFromWakeUp events carry a progress string, a warning object, or nothing;
    /// PrepareLaunch also carries a string.
    /// </summary>
    event HorizonEventHandler<string> ResumingFromWakeUpProgress;

    event HorizonEventHandler<HorizonResumingFromWakeUpWarning> ResumingFromWakeUpWarning;

    event HorizonEventHandler ResumingFromWakeUpSSOUnLocked;

    event HorizonEventHandler ResumingFromWakeUpHideInfoBar;

    event HorizonEventHandler SmartCardRemoved;

    event HorizonEventHandler<string> ResumingFromWakeUpPrepareLaunch;

    event HorizonEventHandler<HorizonError> BrokerSessionTimeout;

    /// <summary>
    /// The timeout warning carries HorizonTimeoutWarning, while the timeout itself carries a
    /// HorizonError. IdleTimeout and its warning carry no data.
    /// </summary>
    event HorizonEventHandler<HorizonTimeoutWarning> BrokerSessionTimeoutWarning;

    event HorizonEventHandler IdleTimeout;

    event HorizonEventHandler IdleTimeoutWarning;

    /// <summary>
    /// SessionEnded and SessionReadyToConnect hand over the IHorizonSession concerned.
    /// </summary>
    event HorizonEventHandler<IHorizonSession> SessionEnded;

    event HorizonEventHandler<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock;

    event HorizonEventHandler<HorizonTrueSSOUnlockSamlAuthn> TrueSSOUnlockSamlAuthn;

    event HorizonEventHandler SessionConnected;

    event HorizonEventHandler<IHorizonSession> SessionReadyToConnect;

    event HorizonEventHandler LoggedOut;

    event HorizonEventHandler<string> LogoutRequired;

    event HorizonEventHandler LoggingOut;

    event HorizonEventHandler LaunchDone;

    event HorizonEventHandler<HorizonError> PrelaunchFailed;

    event HorizonEventHandler<HorizonError> LaunchFailed;

    event HorizonEventHandler<IHorizonEntitlement> Launching;

    event HorizonEventHandler Unlocked;

    event HorizonEventHandler Unlocking;

    event HorizonEventHandler Locked;

    event HorizonEventHandler FileInstallAllDone;

    event HorizonEventHandler<IHorizonPluginInfo> FileInstallDone;

    event HorizonEventHandler FileInstallInfoAllReady;

    event HorizonEventHandler AllIconsReady;

    event HorizonEventHandler<HorizonError> IconReady;

    /// <summary>
    /// Loaded carries a HorizonError, as IconReady does.
    /// </summary>
    event HorizonEventHandler<HorizonError> Loaded;

    event HorizonEventHandler LoggedIn;

    event HorizonEventHandler<HorizonError> AuthenticationFailed;

    event HorizonEventHandler Authenticating;

    /// <summary>
    /// Carries an IHorizonAuthentication; the Submit methods further down take the various
    /// credential kinds.
    /// </summary>
    event HorizonEventHandler<IHorizonAuthentication> AuthenticationRequired;

    event HorizonEventHandler<HorizonError> ConnectionFailed;

    event HorizonEventHandler<HorizonError> NetworkValidationFailed;

    event HorizonEventHandler Handoff;

    event HorizonEventHandler Connected;

    event HorizonEventHandler Connecting;

    string EffectiveUrl { get; }

    /// <summary>
    /// Guid is a settable string, not a System.Guid.
    /// </summary>
    string Guid { get; set; }

    /// <summary>
    /// Write-only lower-camel-case property taking a uint.
    /// </summary>
    uint currentClientType { set; }

    bool IsDeleteServer { get; set; }

    ushort Port { get; }

    string Name { get; }

    string Url { get; }

    IHorizonCertificate Certificate { get; }

    IList<string> CollaborationSessions { set; }

    /// <summary>
    /// Exposed as SecureString, the same type SubmitOAuthRefreshToken accepts.
    /// </summary>
    System.Security.SecureString RefreshToken { get; }

    string SignedInUserName { get; }

    string SignedInUser { get; }

    bool IsReauthenticationAvailable { get; }

    IList<IHorizonEntitlement> Entitlements { get; }

    IList<string> Favorites { get; set; }

    bool IsEntitlementFoldersEnabled { get; }

    bool RecursiveUnlockEnabled { set; }

    bool TrueSSOUnlockEnabled { get; set; }

    /// <summary>
    /// IsTitanMode is read-only while TitanEnabled is settable; they are separate members.
    /// </summary>
    bool IsTitanMode { get; }

    bool TitanEnabled { get; set; }

    bool IsWs1Mode { get; }

    string WorkspaceOneHostname { get; set; }

    bool IsLaunchingFailed { get; }

    bool HasPendingLaunch { get; }

    bool UsbRedirectionEnabled { get; set; }

    bool EnableSmartCardSSO { get; set; }

    bool ListSmartCardCertsOnly { get; set; }

    /// <summary>
    /// The string and bool inputs from here through AlwaysUseNTLM are write-only and cannot be read
    /// back.
    /// </summary>
    string SAMLArtifact { set; }

    string OAuthCode { set; }

    string RedirectUrl { set; }

    string OAuthTenantDomain { set; }

    string ClientMachinePrincipal { set; }

    bool AllowFallBackToNTLM { set; }

    bool AlwaysUseNTLM { set; }

    bool IsLoggedIn { get; }

    bool IsCurrentUserAuthenticated { get; }

    bool LogInAsCurrentUserEnabled { get; set; }

    bool LastLogInAsCurrentUser { get; }

    bool IsHideServerInfo { get; }

    bool IsSAMLAuthenticated { get; }

    bool IsAnonymousAuthenticated { get; }

    bool AnonymousLoginEnabled { get; set; }

    IList<IHorizonPluginInfo> Plugins { get; }

    string LaunchingUri { get; set; }

    /// <summary>
    /// The Azure Active Directory settings below are also write-only.
    /// </summary>
    bool AzureActiveDirectoryLoginVADCAlwaysPrompt { set; }

    bool AzureActiveDirectoryLogin { set; }

    bool AzureActiveDirectoryLoginVADCEnabled { set; }

    string AzureActiveDirectoryClientId { set; }

    string AzureActiveDirectoryDeviceResourceUriPrefix { set; }

    bool Connect();

    void Disconnect(bool fullyLogout);

    void CancelLaunchItemConnect();

    void RetryLaunch();

    void DownloadAllIcons();

    void LockSSO();

    bool UnlockSSO();

    void CancelUnlockSSO();

    void RefreshLaunchItemList();

    void RequestGetAuthStatus();

    /// <summary>
    /// Takes one string matched as id or name; the Pattern variant adds a pattern string.
    /// </summary>
    IHorizonEntitlement LookupEntitlement(string idOrName);

    IHorizonEntitlement LookupEntitlementWithPattern(string idOrName, string pattern);

    /// <summary>
    /// Takes id, name and HorizonEntitlementType separately instead of a single idOrName string.
    /// </summary>
    IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type);

    bool Launch(IHorizonEntitlement entitlement);

    bool PreLaunch(IHorizonEntitlement entitlement);

    /// <summary>
    /// The desktop operations here identify their target by one idOrName string and return a bool.
    /// </summary>
    bool LogoffDesktop(string idOrName);

    bool LogoffDesktopAndReconnect(string idOrName);

    bool ResetDesktop(string idOrName);

    bool RestartDesktop(string idOrName);

    /// <summary>
    /// Session and ticket are plain strings but the secret is a SecureString; InitiateSamlUnlock
    /// instead takes the ticket as a SecureString.
    /// </summary>
    bool UnlockDesktop(string session, string ticket, System.Security.SecureString secret);

    bool InitiateSamlUnlock(string session, System.Security.SecureString ticket);

    bool ResetAppSession(string idOrName);

    void AuthenticationCanceled();

    bool ContinueAuthentication();

    bool SubmitAnonymousLogin(string user);

    bool SubmitCertificateAuth(IHorizonCertificateObject cert);

    /// <summary>
    /// Same parameters as SubmitWindowsPassword, under a separate kiosk entry point.
    /// </summary>
    bool SubmitKioskWindowsPassword(string user, System.Security.SecureString password, string domain);

    bool SubmitWindowsPassword(string user, System.Security.SecureString password, string domain);

    /// <summary>
    /// Old, new and confirmation passwords are three SecureStrings, and no domain is taken.
    /// </summary>
    bool SubmitWindowsPasswordChange(string user, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, System.Security.SecureString confirmPassword);

    /// <summary>
    /// SecurID input is split into the first passcode with a user, a next passcode, and a PIN
    /// change with confirmation.
    /// </summary>
    bool SubmitSecurIDPasscode(string user, System.Security.SecureString passcode);

    bool SubmitSecurIDNextPasscode(System.Security.SecureString passcode);

    bool SubmitSecurIDPinChange(System.Security.SecureString newPin, System.Security.SecureString confirmPin);

    bool SubmitSmartCardAuth(IHorizonCertificateObject cert, System.Security.SecureString pin, string usernameHint);

    /// <summary>
    /// RequestAuthUrl and SubmitOAuthCode both take redirectUrl and tenantDomain, but in opposite
    /// parameter order.
    /// </summary>
    bool RequestAuthUrl(string redirectUrl, string tenantDomain);

    bool SubmitOAuthCode(string code, string tenantDomain, string redirectUrl);

    bool SubmitOAuthRefreshToken(System.Security.SecureString token, string tenantDomain);

    void RevokeOta(System.Security.SecureString ota);

    /// <summary>
    /// Auto-connect is read and set per entitlement string.
    /// </summary>
    bool IsAutoConnectTo(string entitlement);

    void SetAutoConnectTo(string entitlement, bool autoConnect);

    bool IsShortcutsConfigured();

    /// <summary>
    /// Each shortcut and app-association operation has a plain form and an Async form. Both return
    /// void, so the Async form returns no Task to await.
    /// </summary>
    void InstallShortcuts(bool allowSubfolders);

    void InstallShortcutsAsync(bool allowSubfolders);

    void UninstallShortcuts();

    void UninstallShortcutsAsync();

    void RegisterAppAssociations(HorizonAppExtensions appExtensions);

    void RegisterAppAssociationsAsync(HorizonAppExtensions appExtensions);

    void UnregisterAppAssociations(HorizonAppExtensions appExtensions);

    void UnregisterAppAssociationsAsync(HorizonAppExtensions appExtensions);

    void OnResumingFromWakeUpPrepareLaunchDone(string entitlementId);

    bool IsResumingFromWakeUpUnderProgress { get; }

    void SetPrelaunchAllow(bool allow);

    /// <summary>
    /// Preferences are read and written as string name and value pairs.
    /// </summary>
    string GetUserPreference(string preference);

    void SetUserPreference(string preference, string value);

    /// <summary>
    /// Takes plugin ids as strings, the same type as IHorizonPluginInfo.Id.
    /// </summary>
    bool StartPluginUpdate(IList<string> pluginIds);

    /// <summary>
    /// Takes old and new folder names, the entitlement ids, a uint colorType and a favorite flag in
    /// one call.
    /// </summary>
    bool UpdateEntitlementFolder(string oldFolderName, string newFolderName, string[] entitlementIds, uint colorType, bool isFavorite);

    IList<IHorizonEntitlementFolder> GetEntitlementFolders();

    void RefreshEntitlementFolders();
}
