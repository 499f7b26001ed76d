/*
 * Declares the service that makes IServer objects from a Uri, tracks the current one, and holds
 * pending connect and entitlement requests. Callers create a server with CreateServer and pass an
 * IServerAction to RequestConnect. They run pending work with ProcessPendingAction or drop it with
 * CancelPendingActions. The Server Events and Session Events regions are callbacks, each given the
 * IServer concerned, through which connecting, authentication, login, launch, logout and errors
 * are reported. The last group serves the UI and WS1 prompts.
 */
using System;
using System.Security;

using Horizon.Client.SDK;
using Horizon.Client.Events;

namespace Horizon.Client.Contracts
{
    /// <summary>
    /// ServerService manages the lifecycle of server objects. It also manages the
    /// pending login process. All login should go through this processor
    /// </summary>
    public interface IServerService
    {
        /// <summary>
        /// Settable, so the service's notion of the current server can be replaced or cleared from
        /// outside.
        /// </summary>
        IServer Current { get; set; }

        bool IsBackgroundEnforced { get; set; }

        bool IsBackground { get; set; }

        /// <summary>
        /// A nullable bool, so it has three states: true, false and not set.
        /// </summary>
        bool? LaunchAnonymousLoginEnabled { get; set; }

        void Uninstall();

        void Startup();

        bool Shutdown(bool catapultIssued);

        IServer CreateServer(Uri uri);

        /// <summary>
        /// retry defaults to false, so a first attempt needs only the action.
        /// </summary>
        bool RequestConnect(IServerAction connectRequest, bool retry = false);

        bool Connect(Uri uri);

        /// <summary>
        /// signOut defaults to false, as in IServer.Disconnect.
        /// </summary>
        void RequestDisconnect(IServer server, bool signOut = false);

        bool ProcessPendingAction();

        void CancelPendingActions();

        void RequestEntitlementAction(IEntitlementAction request);

        /// <summary>
        /// Takes the server's Uri rather than an IServer and returns bool.
        /// </summary>
        bool DeleteServer(Uri serverUri);

        void BrowseEntitlement(IServer server, IHorizonEntitlement entitlement);

        // events hookup interfaces
        #region Server Events

        void Connecting(IServer server);

        void Connected(IServer server);

        void AuthenticationRequired(IServer server, IHorizonAuthentication authentication);

        void Authenticating(IServer server);

        void OnFileInstallInfoAllReady(IServer server);

        void OnFileInstallDone(IServer server, IHorizonPluginInfo installationInfo);

        void OnFileInstallAllDone(IServer server);

        void LoggedIn(IServer server);

        void EntitlementsUpdated(IServer server);

        void WarnClientVersionRestricted(IServer server, HorizonError warning);

        void EntitlementLaunching(IServer server, IHorizonEntitlement entitlement);

        void Unlocking(IServer server);

        void LoggingOut(IServer server);

        void UpdateServerConnection(IServer server);

        void LogoutRequired(IServer server, string logoutUrl);

        void LoggedOut(IServer server);

        void ConnectionFailed(IServer server, HorizonError error);

        void AuthenticationFailed(IServer server, HorizonError error);

        void GeneralError(IServer server, HorizonError error);

        void CodeMonitorError(IServer server, HorizonError error);

        void LaunchFailed(IServer server, HorizonError error);

        void PrelaunchFailed(IServer server, HorizonError error);

        void NotInComplianceError(IServer server, HorizonError error);

        void ServerTimedOut(IServer server, HorizonError warning);

        #endregion

        #region Session Events

        void SessionReadyToConnect(IServer server, IHorizonSession horizonSession);

        void SessionConnected(IServer server);

        /// <summary>
        /// With no reason given, disconnectReason is the Code enum's default, its zero value.
        /// </summary>
        void AllSessionsEnded(IServer server,
                              HorizonSessionDisconnectReason.Code disconnectReason = default);

        /// <summary>
        /// These error callbacks take a plain string, while the ones above take a HorizonError.
        /// </summary>
        void NotEntitledError(IServer server, string error);

        void UnsupportedVersionError(IServer server, string error);

        void KillSessionError(IServer server, string error);

        void ConfigurationError(IServer server, string error);

        void NotAuthenticatedError(IServer server, string error);

        void Warning(IServer server, HorizonError error);

        void IdleTimeoutWarning(IServer server);

        void IdleTimeout(IServer server);

        void TunnelNetwworkInterrupted(IServer server, HorizonError error);

        void TunnelSocketError(IServer server, HorizonError error);

        void TunnelDisconnectAndLogOff(IServer server, HorizonError error);

        void EntitlementLaunchCancelled(IServer server, bool canExitClient = true);

        /// <summary>
        /// The retry timeout is a uint count of seconds, so it cannot be negative.
        /// </summary>
        void EntitlementLaunchRetrying(IServer server, string id, uint retryTimeoutSeconds);

        #endregion

        // UI interfaces
        void Cancelled();

        bool Handoff(IServer server, IParametricPreference parametricPreference);

        bool TrueSSOUnlock(IServer server, string name, string session, SecureString ticket);

        void GrabLastLaunchedDesktop();

        void ShowClient();

        void GetAuthStatusDone(IServer server);

        #region Ws1

        void SmartCardRemovedConfirm(IServer server);

        void NetworkValidationFailed(IServer server, HorizonError error);

        #endregion
    }

    /// <summary>
    /// UI navigation for server settings: ShowDialog returns an IDialog, NavigateToPage's id
    /// defaults to null, and IsCurrentPage tests a region and view name pair.
    /// </summary>
    public interface IServerSettingsService
    {
        Horizon.Client.UI.IDialog ShowDialog(IServer server, SettingType settingType, string name);

        void NavigateToPage(IServer server, SettingType settingType, string id = null);

        bool IsCurrentPage(string regionName, string viewName);

        void RemoveRedundantView();
    }
}
