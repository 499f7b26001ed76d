/*
 * Declares the client-wide service that holds the current server, lists servers and receives
 * notifications from them. Callers hand it connect, disconnect and entitlement requests.
 * ProcessPendingAction and CancelPendingActions then act on whatever it holds pending. Most other
 * members are callbacks named after a server's progress, running from Connecting and
 * Authenticating through LoggedIn to LoggingOut and LoggedOut. Each of the many error callbacks
 * passes the server with a message string.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface IServerService
{
  IServer Current { get; set; }
  bool IsBackgroundEnforced { get; set; }
  bool IsBackground { get; set; }

  void Uninstall();
  void Startup();

  /// <summary>
  /// Shutdown the service.
  /// </summary>
  /// <param name="forcibly">
  /// If the qualification is true, this method will disconnect all connected servers.
  /// </param>
  bool Shutdown(bool forcibly);

  IList<IServer> GetAll();

  IServer Resolve(Uri uri);

  /// <summary>
  /// The request is an IServerAction, which carries its own server, entitlement action and
  /// parametric preferences, so no separate server argument is needed.
  /// </summary>
  bool RequestConnect(IServerAction connectRequest);

  void RequestDisconnect(IServer server, bool signOut = false);

  bool ProcessPendingAction();

  void CancelPendingActions();

  void RequestEntitlementAction(IEntitlementAction request);

  void DeleteServer(IServer server);

  void BrowseEntitlement(IServer server, IEntitlement entitlement);

  void Connecting(IServer server);

  void Connected(IServer server);

  void AuthenticationRequired(IAuthenticationScreen authenticationScreen);

  void Authenticating(IServer server);

  /// <summary>
  /// These three file-installation callbacks relate to IServer.StartFileInstallation. Only
  /// OnFileInstallDone carries an IInstallationInfo.
  /// </summary>
  void OnFileInstallInfoAllReady(IServer server);

  void OnFileInstallDone(IServer server, IInstallationInfo installationInfo);

  void OnFileInstallAllDone(IServer server);

  void LoggedIn(IServer server);

  void EntitlementsUpdated(IServer server);

  void WarnClientVersionRestricted(IServer server, string warningMessage, IClientUpdateInfo clientUpdateInfo);

  void EntitlementLaunching(IServer server, IEntitlement entitlement);

  void Unlocking(IServer server);

  void LoggingOut(IServer server);

  void LogoutRequired(IServer server, string logoutUrl);

  void LoggedOut(IServer server);

  void ConnectionFailed(IServer server, string error);

  void AuthenticationFailed(IServer server, string error);

  void GeneralError(IServer server, string error);

  void CodeMonitorError(IServer server, string error);

  void LaunchFailed(IServer server, string error);

  /// <summary>
  /// This overload adds client update info, which WarnClientVersionRestricted also carries.
  /// </summary>
  void LaunchFailed(IServer server, string error, IClientUpdateInfo clientUpdateInfo);

  void PrelaunchFailed(IServer server, string error);
  void NotInComplianceError(IServer server, string error);

  void ServerTimedOut(IServer server, string message);

  void SessionConnected(IServer server);

  void AllSessionsEnded(IServer server);

  void NotEntitledError(IServer server, string error);

  void UnsupportedVersionError(IServer server, string error);

  void KillSessionError(IServer server, string error);

  void ConfigurationError(IServer server, string error);

  void NotAuthenticatedError(IServer server, string error);

  void Warning(IServer server, string error);

  void IdleTimeoutWarning(IServer server, int promptTimeBeforeTimeout);

  void IdleTimeout(IServer server);

  void TunnelNetwworkInterrupted(IServer server, string error);

  void TunnelSocketError(IServer server, string error);

  void TunnelDisconnectAndLogOff(IServer server, string error);

  /// <summary>
  /// canExitClient defaults to true, matching IServer.CancelLaunchItemConnect.
  /// </summary>
  void EntitlementLaunchCancelled(IServer server, bool canExitClient = true);

  /// <summary>
  /// The retry timeout is an unsigned count of seconds, so a negative wait cannot be expressed.
  /// </summary>
  void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds);

  void Cancelled();

  bool Handoff(IServer server, IParametricPreference parametricPreference);

  bool TrueSSOUnlock(IServer server, string name, string session, System.Security.SecureString ticket);

  void GrabLastLaunchedDesktop();

  void ShowClient();

  void GetAuthStatusDone(IServer server);

  void NetworkValidationFailed(IServer server, string message);
}
