/*
 * Declares the per-server contract the client works through: connection and sign-in state, the
 * entitlements and folders the server offers, the sessions launched from them, and the calls that
 * connect, authenticate, launch, reset and log off. IServerService.CreateServer makes one from a
 * Uri. A caller typically calls Connect, answers whichever authentication step is pending with one
 * of the Submit* methods, then calls RequestLaunch or Launch on an entitlement. Saved settings
 * come in through IServerPreference, IPreference and IParametricPreference, and each ISession
 * points back to its server through ISession.Server.
 */
using System;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security;

using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// Server is the facade, use it to handle all the server specific actions.
    /// </summary>
    public interface IServer
    {
        string Name { get; }

        /// <summary>
        /// Holds the values saved for this server (see IServerPreference), apart from the wider
        /// IPreference below.
        /// </summary>
        IServerPreference ServerPreference { get; }

        IPreference Preference { get; } // should not expose it here

        Uri Uri { get; }

        /// <summary>
        /// Writable string kept beside the read-only Uri and EffectiveUrl, so the three can hold
        /// different text.
        /// </summary>
        string RawInputUrl { get; set; }

        bool PendingAutoConnect { get; set; }

        SDK.HorizonCertificateState ServerTrustState { get; }

        ServerConnection ServerConnection { get; } // should not expose it here

        IParametricPreference ParametricPreference { get; }

        /// <summary>
        /// Settable, unlike ParametricPreference, so a caller can replace the remembered value
        /// while ParametricPreference stays read-only.
        /// </summary>
        IParametricPreference RememberedLockPreference { get; set; }

        string SignedInUPN { get; }

        string SignedInUserName { get; }

        IList<IHorizonEntitlement> GetEntitlements();

        IList<IHorizonEntitlementFolder> GetEntitlementFolders();

        void RefreshEntitlementFolders();

        /// <summary>
        /// Takes both the old and the new folder name, so a rename and a change of member ids,
        /// color and favorite flag go in one call.
        /// </summary>
        bool UpdateEntitlementFolder(string oldFolderName, string newFolderName, string[] entitlementIds, uint colorType, bool isFavorite);

        bool IsEntitlementFoldersEnabled { get; }

        bool IsAnonymousAuthenticated { get; }

        /// <summary>
        /// Held as SecureString like the passwords, passcodes and tokens passed to the Submit*
        /// methods, not as a plain string.
        /// </summary>
        SecureString SamlArtifact { get; set; }

        bool IsWS1Access { get; }

        bool IsSamlAuthenticated { get; }

        bool IsLoggedIn { get; }

        bool IsHideServerInfo { get; }

        bool EnforcedLaunchEnabled { get; set; }

        bool HasPendingLaunch { get; }

        bool IsLaunchingFailed { get; }

        string WorkspaceOneHostname { get; }

        bool IsPreLaunchAllowed { get; }

        bool SingleAutoConnectEnabled { get; }

        bool GetStuffBackConfirmed { get; set; }

        ApplicationReconnectBehavior AppReconnectBehavior { get; }

        IApplicationResumptionMonitor ApplicationResumptionMonitor { get; }

        /// <summary>
        /// favorites are persistent for anonymous server but not for authenticated.
        /// for anonymous, when app on and off, we need to remember the list, and use it
        /// again. Entitlements are changing anytime, we should use this list to to generates
        /// and favorite entitlement will have mark * in name.
        /// </summary>
        IList<string> GetFavoriteList();

        /// <summary>
        /// Set the Anonymous and CES favorite list which will be persisted into local
        /// storage, if succeeded.
        /// </summary>
        /// <param name="favoriteList">a list of entitlement ids</param>
        void SetFavoriteList(IList<string> favoriteList);

        string LastUsedViewType { get; set; }

        string LastUsedDesktop { get; }
        bool IsDeleteServer { get; set; }

        /// <summary>
        /// Nullable like IServerPreference.AppPreferredProtocol and ISessionPreference.Protocol, so
        /// each level can be left unset.
        /// </summary>
        HorizonProtocol? GlobalPreferredProtocol { get; set; }

        X509Certificate2Collection PeerCertificates { get; }

        /// <summary>
        /// A mutable List, while MeaningfulSessions, MultiLaunchSessions and
        /// SessionsToForceLogoffAfterDisconnection are read-only IEnumerable properties.
        /// </summary>
        List<ISession> Sessions { get; }

        IEnumerable<ISession> MeaningfulSessions { get; }

        void ProceedToConnection(ISecondaryConnection secondaryConnection);

        IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection { get; }
        bool HasMeaningfulForeverSession { get; }
        bool HasDesktopSession { get; }

        bool BrokerSessionTimedOutWithForeverSessionExisting { get; set; }

        IEnumerable<IHorizonEntitlement> MeaningfulApplicationSessions { get; }

        IEnumerable<ISession> MultiLaunchSessions { get; }

        bool IsWs1Mode { get; }

        bool IsReauthAvailable { get; }

        bool HideClientAfterLaunchSession { get; }

        string Guid { get; }

        string EffectiveUrl { get; }

        /// <summary>
        /// Takes one string that may hold an id or a name; LookupEntitlementwithPattern matches by
        /// name plus a pattern, and RequireEntitlement takes id, name and type together.
        /// </summary>
        IHorizonEntitlement LookupEntitlement(string idOrName);

        IHorizonEntitlement LookupEntitlementwithPattern(string name, string pattern);

        IHorizonEntitlement RequireEntitlement(string id, string name, HorizonEntitlementType type);

        ISession LookupSession(string id);

        void ProcessEntitlementRequest();

        bool IsAutoConnectTo(string id);

        void SetAutoConnect(string id, bool autoConnect);

        /// <summary>
        /// The preference defaults to null, so Connect() with no argument is valid; Disconnect's
        /// signOut defaults to false.
        /// </summary>
        bool Connect(IParametricPreference parametricPreference = null);

        void Disconnect(bool signOut = false);

        void GetStuffBack();
        void RequestEntitlementAction(IEntitlementAction request);

        void CancelEntitlementActions();

        /// <summary>
        /// RequestLaunch carries a parametric preference while Launch takes only the entitlement;
        /// both return bool.
        /// </summary>
        bool RequestLaunch(IHorizonEntitlement entitlement, IParametricPreference parametricPreference);

        bool Launch(IHorizonEntitlement entitlement);

        bool RequestPreLaunch(IHorizonEntitlement entitlement);

        /// <summary>
        /// canExitClient defaults to true, matching IServerService.EntitlementLaunchCancelled's
        /// parameter of the same name.
        /// </summary>
        void CancelLaunchItemConnect(bool canExitClient = true);

        void RetryLaunch();

        /// <summary>
        /// These four desktop actions each take an entitlement id string and return a bool.
        /// </summary>
        bool ResetDesktop(string entitlementId);

        bool RestartDesktop(string entitlementId);

        bool LogoffDesktop(string entitlementId);

        bool LogoffDesktopAndReconnect(string entitlementId);

        // authentication

        void AuthenticationCanceled();
        /// <summary>
        /// Each Submit* method below carries one kind of credential and returns bool; RevokeOta
        /// returns nothing.
        /// </summary>
        bool ContinueAuthentication();

        bool SubmitKioskWindowsPassword(string user, SecureString password, string domain);

        bool SubmitWindowsPassword(string user, SecureString password, string domain);

        bool SubmitWindowsPasswordChange(string user, SecureString oldPassword, SecureString newPassword, SecureString confirm);

        bool SubmitSecurIdPasscode(string user, SecureString passcode);

        bool SubmitSecurIdNextTokencode(SecureString nextTokencode);

        bool SubmitSecurIdPinChange(SecureString newPin, SecureString confirmPin);

        bool SubmitAnonymousLogin(string user);

        bool SubmitCertificateAuth(IHorizonCertificateObject cert);

        bool SubmitSmartCardAuth(IHorizonCertificateObject cert, SecureString pin, string usernameHint);

        bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version);

        bool SubmitOAuthRefreshToken(SecureString token, string tenantDomain);

        bool RequestAuthUrl(string redirectUrl, string tenantDomain);

        void RevokeOta(SecureString ota);

        // shortcut
        bool IsShortcutsConfigured();
        /// <summary>
        /// The Async forms return void rather than Task, so callers cannot await them; the same
        /// holds for the uninstall and app association pairs.
        /// </summary>
        void InstallShortcuts(bool allowSubfolders);
        void InstallShortcutsAsync(bool allowSubfolders);
        void UninstallShortcuts();
        void UninstallShortcutsAsync();

        void UserConfirmedShortcutsInstall(bool allowed);

        // fte
        void RegisterAppAssociations();

        void RegisterAppAssociationsAsync();

        void UnregisterAppAssociations();

        void UnregisterAppAssociationsAsync();

        /// <summary>
        /// Takes a forcibly flag, while RefreshLaunchItemList below takes none.
        /// </summary>
        void RequestRefreshLaunchItemList(bool forcibly);

        void RefreshLaunchItemList();

        // TrueSSO
        void ResetAllApplicationSessions();

        void ResetAppSession(string id);

        /// <summary>
        /// Returns nothing, while InitiateSamlUnlock returns bool; both take their ticket as
        /// SecureString.
        /// </summary>
        void UnlockDesktop(string sessionGUID, string ticket, SecureString secret);
        bool InitiateSamlUnlock(string session, SecureString ticket);

        bool ShouldShowResumptionPrompt();

        /// <summary>
        /// A nullable bool defaulting to null, so three cases reach the implementation: true, false
        /// and not given.
        /// </summary>
        void CancelLogin(bool? isReAuthentication = default);

        /// <summary>
        /// Shadow sessions are added, removed and checked by session id string alone.
        /// </summary>
        void AddShadowSession(string sessionId);
        void RemoveShadowSession(string sessionId);
        bool ContainsShadowSession(string sessionId);

        void RequestGetAuthStatus();

        bool StartPluginUpdate(IList<string> ids);
        IList<IHorizonPluginInfo> GetPlugins();

        bool IsResumingFromWakeUpUnderProgress { get; }

        void OnSessionCreated(ISession session);
    }
}
