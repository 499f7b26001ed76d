/*
 * Declares the contract for one server as the client sees it: its identity and trust state,
 * sign-in status and mode flags, the entitlements and sessions it holds, and the calls that
 * connect, authenticate, launch, manage desktops and sign out. Most actions report only a bool.
 * Finer progress and errors therefore reach the client through the two events declared here and
 * through the IServerService callbacks, each of which takes the server as an argument. Calls with
 * an Async twin return void, so the return value tells a caller nothing about completion.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IServer
{
  string Name { get; }
  string Description { get; }
  Preferences.IServerPreference ServerPreference { get; }
  Preferences.IPreference Preference { get; }
  Uri Uri { get; }
  CertificateState ServerTrustState { get; }
  IServerConnection ServerConnection { get; }
  IParametricPreference ParametricPreference { get; }
  string SignedInUPN { get; }
  string SignedInUserName { get; }
  IList<IEntitlement> GetEntitlements();
  IList<string> GetEntitlementFolders();
  /// <summary>
  /// Takes the old and new folder names with the entitlement ids involved and returns one bool for
  /// the whole call, so a caller cannot tell which id, if any, caused a failure.
  /// </summary>
  bool UpdateEntitlementFolder(string oldFolderName, string newFolderName, IList<string> entitlementIds);
  bool IsEntitlementFoldersEnabled { get; }
  bool IsAnonymousAuthenticated { get; }
  /// <summary>
  /// The SAML artifact is settable and held as a SecureString, as are the passwords, PINs,
  /// passcodes and refresh token taken by the Submit calls below.
  /// </summary>
  System.Security.SecureString SamlArtifact { get; set; }
  bool IsWS1Access { get; }
  bool IsSamlAuthenticated { get; }
  bool IsLoggedIn { get; }
  bool IsHideServerInfo { get; }
  bool IsProcessManagerSupported { get; }
  bool EnforcedLaunchEnabled { get; set; }
  bool HasPendingLaunch { get; }
  bool IsLaunchingFailed { get; }
  string WorkspaceOneHostname { get; }
  bool IsPreLaunchAllowed { get; }
  bool SingleAutoConnectEnabled { get; }
  bool GetStuffBackConfirmed { get; set; }
  ApplicationReconnectBehavior AppReconnectBehavior { get; }
  /// <summary>
  /// Favorites move as whole lists of strings. Changing one entry means reading the list, editing
  /// it and passing the full list back to SetFavoriteList.
  /// </summary>
  IList<string> GetFavoriteList();
  void SetFavoriteList(IList<string> favoriteList);
  IApplicationResumptionMonitor ApplicationResumptionMonitor { get; }
  string LastUsedViewType { get; set; }
  string LastUsedDesktop { get; }
  /// <summary>
  /// Nullable, so null stays distinct from RemoteProtocol.Unknown, which is the value -1.
  /// </summary>
  RemoteProtocol? GlobalPreferredProtocol { get; set; }

  /// <summary>
  /// Returns the X509Certificate(s) that was/were successfully negotiated during verification handshake.
  /// Note : Do not mix the purpose of this API with server trust/certificate
  /// </summary>
  System.Security.Cryptography.X509Certificates.X509Certificate2Collection PeerCertificates { get; }

  /// <summary>
  /// Exposed as a mutable List, unlike the IEnumerable session views below, so code holding it can
  /// add or remove sessions directly.
  /// </summary>
  List<ISession> Sessions { get; }
  IEnumerable<ISession> MeaningfulSessions { get; }
  void ProceedToConnection(ISecondaryConnection secondaryConnection);
  IEnumerable<ISession> SessionsToForceLogoffAfterDisconnection { get; }
  bool HasMeaningfulForeverSession { get; }
  bool HasDesktopSession { get; }
  bool BrokerSessionTimedOutWithForeverSessionExisting { get; set; }
  IEnumerable<IEntitlement> MeaningfulApplicationSessions { get; }
  IEnumerable<ISession> MultiLaunchSessions { get; }
  bool IsWs1Mode { get; }
  bool IsTitanMode { get; }
  bool IsOnRampMode { get; }
  bool IsExternalDeploymentMode { get; }
  bool IsReauthAvailable { get; }
  bool HideClientAfterLaunchSession { get; }
  /// <summary>
  /// One string serves as either id or name, while RequireEntitlement takes id, name and
  /// EntitlementType as separate arguments.
  /// </summary>
  IEntitlement LookupEntitlement(string idOrName);
  IEntitlement LookupEntitlementwithPattern(string name, string pattern);
  IEntitlement RequireEntitlement(string id, string name, EntitlementType type);
  ISession LookupSession(string id);
  void ProcessEntitlementRequest();
  bool IsAutoConnectTo(string id);
  void SetAutoConnect(string id, bool autoConnect);
  /// <summary>
  /// The parametric preference is optional and defaults to null. IServerService.RequestConnect
  /// receives it inside an IServerAction instead.
  /// </summary>
  bool Connect(IParametricPreference parametricPreference = null);
  bool Disconnect(bool signOut = false);
  void GetStuffBack();
  void RequestEntitlementAction(IEntitlementAction request);
  void CancelEntitlementActions();
  bool RequestLaunch(IEntitlement entitlement, IParametricPreference parametricPreference);
  bool Launch(IEntitlement entitlement);
  bool RequestPreLaunch(IEntitlement entitlement);
  void CancelLaunchItemConnect(bool canExitClient = true);
  void RetryLaunch();
  bool ResetDesktop(string entitlementId);
  bool RestartDesktop(string entitlementId);
  bool LogoffDesktop(string entitlementId);
  bool LogoffDesktopAndReconnect(string entitlementId);
  void AuthenticationCanceled();
  bool ContinueAuthentication();
  bool SubmitKioskWindowsPassword(string user, System.Security.SecureString password, string domain);
  bool SubmitWindowsPassword(string user, System.Security.SecureString password, string domain);
  bool SubmitWindowsPasswordChange(string user, System.Security.SecureString oldPassword, System.Security.SecureString newPassword, System.Security.SecureString confirm);
  bool SubmitSecurIdPasscode(string user, System.Security.SecureString passcode);
  bool SubmitSecurIdNextTokencode(System.Security.SecureString nextTokencode);
  bool SubmitSecurIdPinChange(System.Security.SecureString newPin, System.Security.SecureString confirmPin);
  bool SubmitAnonymousLogin(string user);
  bool SubmitSmartCardAuth(System.Security.SecureString pin, string usernameHint);
  /// <summary>
  /// Takes the tenant domain, redirect URI and an int version alongside the code.
  /// SubmitOAuthRefreshToken needs only the token and tenant domain.
  /// </summary>
  bool SubmitOAuthCode(string code, string tenantDomain, string redirectUri, int version);
  bool SubmitOAuthRefreshToken(System.Security.SecureString token, string tenantDomain);
  bool RequestAuthUrl(string redirectUrl, string tenantDomain);
  void RevokeOta(System.Security.SecureString ota);
  bool IsShortcutsConfigured();
  void InstallShortcuts();
  void UninstallShortcuts();
  void UninstallShortcutsAsync();
  void UserConfirmedShortcutsInstall(bool allowed);
  void RegisterAppAssociations();
  void RegisterAppAssociationsAsync();
  void UnregisterAppAssociations();
  void UnregisterAppAssociationsAsync();
  void RequestRefreshLaunchItemList(bool forcibly);
  void RefreshLaunchItemList();
  void RequestRemoteApplications();
  event Action RemoteApplicationsLoaded;
  event Action<ISession> SessionEnded;
  void ResetAllApplicationSessions();
  void ResetAppSession(string id);
  /// <summary>
  /// The ticket is a plain string here, while InitiateSamlUnlock and IServerService.TrueSSOUnlock
  /// take their tickets as SecureString.
  /// </summary>
  void UnlockDesktop(string sessionGUID, string ticket, System.Security.SecureString secret);
  bool InitiateSamlUnlock(string session, System.Security.SecureString ticket);
  bool ShouldShowResumptionPrompt();
  /// <summary>
  /// The nullable bool gives three cases: true, false, and null when the caller omits the argument.
  /// </summary>
  void CancelLogin(bool? isReAuthentication = null);
  void AddShadowSession(string sessionId);
  void RemoveShadowSession(string sessionId);
  bool ContainsShadowSession(string sessionId);
  void RequestGetAuthStatus();
  /// <summary>
  /// Takes the ids to install. IServerService.OnFileInstallInfoAllReady, OnFileInstallDone and
  /// OnFileInstallAllDone are the file-installation callbacks on the service side.
  /// </summary>
  bool StartFileInstallation(IList<string> ids);
  IList<IInstallationFileInfo> GetInstallationFileInfo();
}
