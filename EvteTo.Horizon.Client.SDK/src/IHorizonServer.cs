/*
 * Declares the client-side contract for one broker server: its address and identity, login and
 * single sign-on options, authentication state, and the operations run against it. Settable flags
 * and write-only inputs configure login. Connect and the Submit methods drive the exchange, and
 * progress and failures are exposed as HorizonEventT properties grouped by connection,
 * authentication, loading, launch, session, timeout, tunnel and broker error. Entitlements
 * obtained from GetEntitlements or the lookup methods are what Launch and PreLaunch accept.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace EvteTo.Horizon.Client.SDK
{
    public interface IHorizonServer
    {
        string Url { get; }
        string Name { get; }
        ushort Port { get; }
        /// <summary>
        /// Guid is a string, not System.Guid, so the type enforces no format on it.
        /// </summary>
        string Guid { get; set; }
        string EffectiveUrl { get; }
        string LaunchingUri { get; set; }

        bool AnonymousLoginEnabled { get; set; }
        bool IsAnonymousAuthenticated { get; }
        bool IsSamlAuthenticated { get; }
        bool IsLoggedIn { get; }
        bool IsHideServerInfo { get; }
        bool IsProcessManagerSupported { get; }

        bool EntraAuthLoginVADCEnabled { get; set; }
        bool EntraAuthLoginVADCAlwaysPrompt { get; set; }
        bool EntraAuthLogin { get; set; }
        bool LoginAsCurrentUserEnabled { get; set; }
        bool LastLoginAsCurrentUser { get; }
        bool AlwaysUseNTLM { get; set; }
        bool AllowFallBackToNTLM { get; set; }
        /// <summary>
        /// These five properties are write-only, so a value handed in cannot be read back through
        /// this interface.
        /// </summary>
        string ClientMachinePrincipal { set; }
        string SamlArtifact { set; }
        string OAuthCode { set; }
        string RedirectUrl { set; }
        string OAuthTenantDomain { set; }

        int PromptTimeBeforeIdleTimeout { get; set; }
        /// <summary>
        /// The set-before-get accessor order has no effect, and both accessors are available.
        /// </summary>
        bool ListSmartCardCertsOnly { set; get; }
        bool EnableSmartCardSSO { get; set; }
        bool UsbRedirectionEnabled { get; set; }
        bool HasPendingLaunch { get; }
        bool IsLaunchingFailed { get; }

        //WorkspaceOne related API
        string WorkspaceOneHostname { get; set; }
        bool IsWs1Mode { get; }
        bool IsOnRampMode { get; }
        bool IsExternalDeploymentMode { get; }
        bool TitanEnabled { get; set; }
        bool IsTitanMode { get; }
        bool TrueSSOUnlockEnabled { get; set; }
        /// <summary>
        /// This property is write-only, like the credential inputs above.
        /// </summary>
        bool RecursiveUnlockEnabled { set; }
        bool IsReauthAvailable { get; }
        string SignedInUser { get; }
        string SignedInUserName { get; }
        /// <summary>
        /// The token is returned as a SecureString, so reading its characters needs explicit
        /// marshalling such as Marshal.SecureStringToGlobalAllocUnicode, followed by freeing that
        /// buffer.
        /// </summary>
        SecureString RefreshToken { get; }
        List<string> CollaborationSessions { set; }

        /// <summary>
        /// These are get-only properties returning HorizonEventT objects, not C# event members. The
        /// type argument is the payload: the server itself for state changes, and a string for
        /// every event named Failed except LaunchFailedWithErrorAndUpdateInfo, which carries
        /// EventParams.
        /// </summary>
        HorizonEventT<IHorizonServer> Connecting { get; }
        HorizonEventT<IHorizonServer> Connected { get; }
        HorizonEventT<IHorizonServer> Handoff { get; }
        HorizonEventT<string> ConnectionFailed { get; }

        /// <summary>
        /// Its payload is an IHorizonAuthentication rather than the server, unlike the neighbouring
        /// authentication events.
        /// </summary>
        HorizonEventT<IHorizonAuthentication> AuthenticationRequired { get; }
        HorizonEventT<IHorizonServer> Authenticating { get; }
        HorizonEventT<string> AuthenticationFailed { get; }
        HorizonEventT<IHorizonServer> LoggedIn { get; }

        HorizonEventT<IHorizonServer> Loaded { get; }
        HorizonEventT<string> IconReady { get; }
        HorizonEventT<IHorizonServer> AllIconsReady { get; }
        HorizonEventT<IHorizonServer> RemoteApplicationsLoaded { get; }

        HorizonEventT<IHorizonServer> FileInstallInfoAllReady { get; }
        HorizonEventT<IHorizonInstallationInfo> FileInstallDone { get; }
        HorizonEventT<IHorizonServer> FileInstallAllDone { get; }

        HorizonEventT<string> NetworkValidationFailed { get; }

        HorizonEventT<IHorizonServer> Locked { get; }
        HorizonEventT<IHorizonServer> Unlocking { get; }
        HorizonEventT<IHorizonServer> Unlocked { get; }

        HorizonEventT<IHorizonEntitlement> Launching { get; }
        HorizonEventT<string> LaunchFailed { get; }
        HorizonEventT<string> PrelaunchFailed { get; }
        HorizonEventT<IHorizonServer> LaunchDone { get; }

        HorizonEventT<IHorizonServer> LoggingOut { get; }
        HorizonEventT<string> LogoutRequired { get; }
        HorizonEventT<IHorizonServer> LoggedOut { get; }

        /// <summary>
        /// SessionCreated and SessionEnded carry the IHorizonSession, while SessionConnected
        /// carries only the server.
        /// </summary>
        HorizonEventT<IHorizonSession> SessionCreated { get; }
        HorizonEventT<IHorizonServer> SessionConnected { get; }
        HorizonEventT<HorizonSessionTrueSSOUnlock> SessionTrueSSOUnlock { get; }
        HorizonEventT<HorizonTrueSSOUnlockSamlAuthn> TrueSSOUnlockSamlAuthn { get; }
        HorizonEventT<IHorizonSession> SessionEnded { get; }

        HorizonEventT<IHorizonServer> IdleTimeoutWarning { get; }
        HorizonEventT<IHorizonServer> IdleTimeout { get; }
        HorizonEventT<HorizonBrokerSessionTimeoutWarning> BrokerSessionTimeoutWarning { get; }
        HorizonEventT<string> BrokerSessionTimeout { get; }

        HorizonEventT<HorizonShortcuts> ShortcutsInstalled { get; }
        HorizonEventT<IHorizonServer> ShortcutsUninstalled { get; }

        HorizonEventT<IHorizonServer> SmartCardRemoved { get; }

        HorizonEventT<HorizonSwitchProtocolInfo> LaunchSwitchProtocol { get; }
        HorizonEventT<HorizonLaunchRetryInfo> LaunchRetry { get; }

        HorizonEventT<string> BrokerErrorConfiguration { get; }

        HorizonEventT<string> BrokerErrorKillSession { get; }

        HorizonEventT<string> BrokerErrorNotAuthenticated { get; }

        HorizonEventT<string> BrokerErrorNotEntitled { get; }

        HorizonEventT<string> ServerErrorNotInCompliance { get; }

        HorizonEventT<string> ErrorWarning { get; }

        HorizonEventT<string> ErrorGeneral { get; }

        HorizonEventT<string> ErrorCodeMonitor { get; }

        HorizonEventT<string> BrokerErrorUnsupportedClientVersion { get; }

        /// <summary>
        /// This warning carries EventParams, unlike the string-based broker errors above it.
        /// </summary>
        HorizonEventT<EventParams> BrokerWarningRestrictedClientVersion { get; }

        HorizonEventT<HorizonAppExtensions> AppAssociationRegistered { get; }
        HorizonEventT<HorizonAppExtensions> AppAssociationUnregistered { get; }

        // For handling certificate validation errors.
        HorizonEventT<IHorizonCertificateError> CertificateError { get; }

        // Tunnel
        HorizonEventT<string> TunnelDisconnected { get; }
        HorizonEventT<string> TunnelNetworkInterrupted { get; }
        HorizonEventT<string> TunnelSocketError { get; }
        HorizonEventT<string> TunnelReconnectDisallowed { get; }
        HorizonEventT<string> TunnelGeneralError { get; }

        HorizonEventT<IHorizonServer> GetAuthStatusDone { get; }
        HorizonEventT<EventParams> LaunchFailedWithErrorAndUpdateInfo { get; }
        HorizonEventT<HorizonLaunchRequest> PartnerAppLaunchRequest { get; }

        bool Connect();

        /// <summary>
        /// The parameterless overload leaves the logout choice unspecified, so how it compares with
        /// Disconnect(true) or Disconnect(false) depends on the implementation.
        /// </summary>
        bool Disconnect(bool fullyLogout);

        bool Disconnect();

        void CancelLaunchItemConnect();

        void RetryLaunch();

        void DownloadAllIcons();

        void LockSSO();

        bool UnlockSSO();

        void CancelUnlockSSO();

        void RefreshLaunchItemList();

        void RefreshRemoteApplications();

        void RequestGetAuthStatus();

        HorizonCertificateState GetCertificateState();

        X509Certificate2Collection GetPeerCertificates();

        List<string> GetFavoriteList();

        void SetFavoriteList(List<string> favoriteList);

        List<IHorizonEntitlement> GetEntitlements();

        List<string> GetEntitlementFolders();

        bool UpdateItemFolder(string oldName, string newName, IList<string> entitlementIds);

        bool IsItemFoldersEnabled();

        /// <summary>
        /// A single string serves for either an id or a name, the same idOrName convention used by
        /// LogoffDesktop, LogoffDesktopAndReconnect, ResetDesktop, RestartDesktop and
        /// ResetAppSession.
        /// </summary>
        IHorizonEntitlement LookupEntitlement(string idOrName);

        IHorizonEntitlement LookupEntitlementwithPattern(string idOrName, string pattern);

        /// <summary>
        /// Unlike the lookup methods, this one takes the id, the name and the entitlement type
        /// separately.
        /// </summary>
        IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type);

        bool Launch(IHorizonEntitlement entitlement);

        bool PreLaunch(IHorizonEntitlement entitlement);

        bool LogoffDesktop(string idOrName);

        bool LogoffDesktopAndReconnect(string idOrName);

        bool ResetDesktop(string idOrName);

        bool RestartDesktop(string idOrName);

        bool UnlockDesktop(string session, string ticket, SecureString secret);

        bool InitiateSamlUnlock(string session, string ticket);

        bool ResetAppSession(string idOrName);

        void AuthenticationCanceled();

        void OnResumingFromWakeUpPrepareLaunchDone(string entitlementId);

        bool IsResumingFromWakeUpUnderProgress();

        void SetPrelaunchAllow(bool allow);

        bool ContinueAuthentication();

        bool SubmitAnonymousLogin(string user);

        /// <summary>
        /// Every secret in the Submit methods is passed as a SecureString, while user names,
        /// domains and hints stay plain strings.
        /// </summary>
        bool SubmitKioskWindowsPassword(string user, SecureString password, string domain);

        bool SubmitWindowsPassword(string user, SecureString password, string domain);

        bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirmPassword);

        bool SubmitSecurIdPasscode(string user, SecureString passcode);

        bool SubmitSecurIdNextTokencode(SecureString nextTokencode);

        bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin);

        bool SubmitSmartCardAuth(SecureString pin, string usernameHint);

        bool RequestAuthUrl(string redirectUrl, string tenantDomain);

        /// <summary>
        /// The integer version accompanies the code, tenant domain and redirect URI, with no range
        /// given by the type.
        /// </summary>
        bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version);

        bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain);

        void RevokeOta(SecureString ota);

        bool IsAutoConnectTo(string entitlement);

        void SetAutoConnectTo(string entitlement, bool autoConnect);

        bool IsShortcutsConfigured();

        /// <summary>
        /// The Async methods return void rather than a Task, so completion cannot be awaited here,
        /// and only uninstalling has a synchronous counterpart. ShortcutsInstalled carries a
        /// HorizonShortcuts payload.
        /// </summary>
        void InstallShortcutsAsync(HorizonShortcuts shortcuts);

        void UninstallShortcutsAsync(HorizonShortcuts shortcuts);

        void UninstallShortcuts(HorizonShortcuts shortcuts);

        /// <summary>
        /// Registration and unregistration each come in a synchronous and an Async form, and the
        /// matching events carry a HorizonAppExtensions payload.
        /// </summary>
        void RegisterAppAssociations(HorizonAppExtensions appExtensions);

        void RegisterAppAssociationsAsync(HorizonAppExtensions appExtensions);

        void UnregisterAppAssociations(HorizonAppExtensions appExtensions);

        void UnregisterAppAssociationsAsync(HorizonAppExtensions appExtensions);

        string GetUserPreference(string preference);

        void SetUserPreference(string preference, string value);

        /// <summary>
        /// Takes the ids of the files to install and returns a bool. FileInstallDone carries an
        /// IHorizonInstallationInfo and FileInstallAllDone carries the server.
        /// </summary>
        bool StartFileInstallation(IList<string> ids);

        IList<IHorizonInstallationFileInfo> GetInstallationFileInfo();
    }
}
