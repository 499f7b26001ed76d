/*
 * Abstract base for the client's application service: a default handler for each lifecycle, server
 * and session event, where most handlers only log the event at a level matching its severity.
 * Subclasses override the handlers they need and can call the protected helpers.
 * TryAutoAcceptTrustPrompt and TryAutoProceedCertificateWarning answer authentication and
 * certificate prompts without user input, and their boolean result tells the caller whether the
 * prompt was answered. OnSessionDisconnected is the one handler with real logic: it decides
 * whether a disconnect produces a user notification, checking the SuppressDisconnectNotification
 * hook before the group policy. The exitCode field is the shared state, set by subclasses and
 * exposed read-only through QuitCode.
 */
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Diagnostics;

namespace Horizon.Client.Services
{
    /// <summary>
    /// Holds the logger, the group policies and the notification service from the constructor. The
    /// policies and the notification service are read only by OnSessionDisconnected.
    /// </summary>
    public abstract class BaseApplicationService : BindableBase, IApplicationService
    {
        private readonly ILogger logger;
        private readonly IGroupPolicies groupPolicies;
        private readonly INotificationService notificationService;

        /// <summary>
        /// Stays null until a subclass assigns it, so a null QuitCode means no exit code has been
        /// chosen.
        /// </summary>
        protected ExitCode? exitCode;

        public ExitCode? QuitCode => exitCode;

        /// <summary>
        /// Subclasses return true to drop every disconnect notification. OnSessionDisconnected
        /// checks this before the DisableDisconnectMessages policy, so the log shows which of the
        /// two suppressed a message.
        /// </summary>
        protected virtual bool SuppressDisconnectNotification => false;

        public BaseApplicationService(ILoggerFactory loggerFactory, IGroupPolicies groupPolicies, INotificationService notificationService)
        {
            this.logger = loggerFactory.GetLogger<BaseApplicationService>();
            this.groupPolicies = groupPolicies;
            this.notificationService = notificationService;
        }

        /// <summary>
        /// Maps an error type to its localized title. Any value not listed, including new enum
        /// members, gets the general error title.
        /// </summary>
        protected string GetErrorTitle(ErrorTypes errorType)
        {
            return errorType switch
            {
                ErrorTypes.NotAuthenticated => Resources.NotAuthenticatedError_Title,
                ErrorTypes.NotEntitled => Resources.NotEntitledError_Title,
                ErrorTypes.KillSession => Resources.KillSessionError_Title,
                ErrorTypes.Configuration => Resources.BrokerConfigurationError_Title,
                ErrorTypes.Tunnel => Resources.TunnelError_Title,
                _ => Resources.GeneralError_Title,
            };
        }

        /// <summary>
        /// False here, so a subclass must override it before the main window can be reported as
        /// showable.
        /// </summary>
        public virtual bool CanShowMainWindow => false;

        /// <summary>
        /// The base startup has nothing to do and reports true.
        /// </summary>
        public virtual bool Startup()
        {
            return true;
        }

        public virtual void Shutdown()
        {

        }

        /// <summary>
        /// The base ignores forcedly and only logs; subclasses decide how a forced request differs.
        /// </summary>
        public virtual void RequestShutdown(bool forcedly)
        {
            logger.For().Info("The client is about to quit.");
        }

        public virtual void OnExit()
        {
            logger.For().Info("The client is about to exit.");
        }

        public virtual void OnClientShow()
        {
            logger.For().Info("The main window is about to be shown.");
        }

        public virtual void OnClientHide()
        {
            logger.For().Info("The main window is about to be hidden.");
        }

        public virtual void RestoreWindowCrossPlatform()
        {
            logger.For().Info("The main window is about to be restored or exit fullscreen.");
        }

        public virtual void OnClientAbout()
        {
            logger.For().Info("Show client About.");
        }

        public virtual void OnClientSettings(NavigationParameters parameters)
        {
            logger.For().Info("Show client Settings, {parameters}.", parameters);
        }

        public virtual void OnNewServerAdding()
        {
            logger.For().Info("Add new server.");
        }

        public virtual void OnNewServerCancelled()
        {
            logger.For().Info("Adding new server is cancelled.");
        }

        /// <summary>
        /// Logs only the authentication type, not the server, even though the placeholder is named
        /// server.
        /// </summary>
        public virtual void OnServerAuthenticate(ServerAuthenticateEventArgs args)
        {
            logger.For().Info("{server}", args.Authentication.AuthType);
        }

        public virtual void OnServerAuthenticating(ServerAuthenticatingEventArgs args)
        {
            logger.For().Debug("{server}", args.Server?.Uri);
        }

        public virtual void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
        {
            logger.For().Warn("{server}", args.Server?.Uri);
        }

        public virtual void OnServerCertificateError(ServerCertificateErrorEventArgs args)
        {
            logger.For().Error("{server}", args.Server?.Uri);
        }

        /// <summary>
        /// Returns true only when it answered the prompt by continuing authentication, and false
        /// when the caller must still handle it. Disclaimers are always accepted. A peer
        /// certificate is accepted only when the server is untrusted and has no earlier valid
        /// certificate on record. Every other authentication type returns false without logging.
        /// </summary>
        protected bool TryAutoAcceptTrustPrompt(ServerAuthenticateEventArgs args)
        {
            var server = args.Server;

            switch (args.Authentication.AuthType)
            {
                case SDK.HorizonAuthType.Disclaimer:
                    // Automatically accept the trust, which is required in nonInteractive mode.
                    logger.For().Info("Auto accepting disclaimer in nonInteractive mode.");
                    // With a null server the call is skipped, but the method still reports true.
                    server?.ContinueAuthentication();

                    return true;

                case SDK.HorizonAuthType.PeerCertificate:
                    // A null server makes this comparison false, so the else branch logs the null
                    // state and returns false. For example, Untrusted with IsValidCertificate true
                    // logs an error and returns false. Untrusted with it false continues and
                    // returns true.
                    if (server?.ServerTrustState == SDK.HorizonCertificateState.Untrusted)
                    {
                        // A server that once presented a valid certificate is not auto-accepted
                        // when it now shows an untrusted one.
                        if (server?.ServerPreference.IsValidCertificate == true)
                        {
                            // The server provided a trusted certificate before, so the client does not continue.
                            logger.For().Error("Self-signed certificate detected, but the server '{ServerURL}' provided trust certificate before.", server?.Uri);
                        }
                        else
                        {
                            // If the client is launched with -nonInteractive, it can't respond to the certificate
                            // warning page. Automatically accept it.
                            logger.For().Warn("Self-signed certificate detected in '{ServerURL}'. Auto-accepting in nonInteractive mode.", server?.Uri);
                            server?.ContinueAuthentication();
                            return true;
                        }
                    }
                    else
                    {
                        logger.For().Error("Peer certificate authentication failed: unexpected server trust state '{State}'.", server?.ServerTrustState);
                    }

                    // Reached after a refusal or an unexpected trust state; false leaves
                    // authentication paused for the caller.
                    return false;

                default:
                    return false;
            }
        }

        /// <summary>
        /// Proceeds only for WarnButProceed and ServerCertMismatch; any other error code returns
        /// false and leaves the connection untouched.
        /// </summary>
        protected bool TryAutoProceedCertificateWarning(ServerCertificateErrorEventArgs args)
        {
            if (args.ErrorCode == SDK.HorizonCertificateErrorCode.WarnButProceed ||
                args.ErrorCode == SDK.HorizonCertificateErrorCode.ServerCertMismatch)
            {
                logger.For().Warn("Self-signed certificate detected in '{ServerURL}'. Auto-proceeding in nonInteractive mode.", args.Url);
                // SecondaryConnection is passed through, so the proceed applies to whichever
                // connection raised the error. With a null server nothing happens, but true is
                // still returned.
                args.Server?.ProceedToConnection(args.SecondaryConnection);
                return true;
            }

            return false;
        }

        public virtual void OnServerConnected(IServer server)
        {
            logger.For().Info("{server}", server?.Uri);
        }

        public virtual void OnServerConnecting(IServer server)
        {
            logger.For().Debug("{server}", server?.Uri);
        }

        public virtual void OnServerConnectionFailed(ConnectionFailedEventArgs args)
        {
            logger.For().Error("{server}", args.Server?.Uri);
        }

        public virtual void OnServerDisconnectRequest(ServerDisconnectRequestEventArgs args)
        {
            logger.For().Info("{server}", args.Server?.Uri);
        }

        public virtual void OnServerEntitlementNotFound()
        {
            logger.For().Error("An entitlement not found.");
        }

        public virtual void OnServerEntitlements(IServer server)
        {
            logger.For().Debug("Show server entitlements: {server}", server?.Uri);
        }

        public virtual void OnServerError(ServerGeneralErrorEventArgs args)
        {
            logger.For().Error("{Message}", args.Message);
        }

        /// <summary>
        /// The base does nothing here, not even logging.
        /// </summary>
        public virtual void OnUnsupportedVersionError(BrokerUnsupportedVersionErrorEventArgs args)
        {
        }

        public virtual void OnServerIdleTimeout(IServer server)
        {
            logger.For().Info("The server is locked due to idle timeout.");
        }

        public virtual void OnServerIdleTimeoutWarn(IdleTimeoutWarningEventArgs args)
        {
            logger.For().Info("The server is about to lock due to idle timeout.");
        }

        public virtual void OnServerLoaded(IServer server)
        {
            logger.For().Debug("{server}", server?.Uri);
        }

        public virtual void OnServerLoggedIn(IServer server)
        {
            logger.For().Debug("{server}", server?.Uri);
        }

        public virtual void OnServerLoggedOut(IServer server)
        {
            logger.For().Info("{server}", server?.Uri);
        }

        public virtual void OnServerLoggingOffDesktop(LogoffDesktopRequestEventArgs args)
        {
            logger.For().Info("{entitlement}", args.EntitlementId);
        }

        public virtual void OnServerLoggingOut(IServer server)
        {
            logger.For().Debug("{server}", server?.Uri);
        }

        public virtual void OnServerNotInComplianceError(NotInComplianceErrorEventArgs args)
        {
            logger.For().Error("{error}", args.ErrorMessage);
        }

        public virtual void OnCodeMonitorError(CodeMonitorErrorEventArgs args)
        {
            logger.For().Error("{error}", args.Message);
        }

        public virtual void OnResumingFromWakeUpProgress(ResumingFromWakeUpProgressEventArgs args)
        {
            logger.For().Debug("{msg}", args.Message);
        }

        public virtual void OnResumingFromWakeUpWarning(ResumingFromWakeUpWarningEventArgs args)
        {
            logger.For().Debug("Title: {title}, Info: {info}, Quit: {quit}", args.Title, args.Information, args.QuitClient);
        }

        public virtual void OnServerReAuthCanceled(IServer server)
        {
            logger.For().Info("{server}", server?.Uri);
        }

        public virtual void OnServerRefreshed(IServer server)
        {
            logger.For().Debug("{server}", server?.Uri);
        }

        public virtual void OnServerResetingDesktop(ResetDesktopRequestEventArgs args)
        {
            logger.For().Info("{entitlement}", args.EntitlementId);
        }

        public virtual void OnServerRestartingDesktop(RestartDesktopRequestEventArgs args)
        {
            logger.For().Info("{entitlement}", args.EntitlementId);
        }

        public virtual void OnServerDesktopActionNotAllowed(DesktopActionNotAllowedEventArgs args)
        {
            logger.For().Warn("Desktop action '{Action}' is not allowed for entitlement '{EntitlementId}' on server '{Server}'.", args.Action, args.EntitlementId, args.Server?.Uri);
        }

        public virtual void OnServerRestrictClientVersionWarn(ClientVersionWarningEventArgs args)
        {
            logger.For().Info("{warning}", args.Warning);
        }

        public virtual void OnServerSettings(NavigationParameters parameters)
        {
            logger.For().Debug("{parameters}", parameters);
        }

        public virtual void OnServerShortcutsConfirm(IServer server)
        {
            logger.For().Info("{server}", server.Uri);
        }

        public virtual void OnServerSwitchProtocol(SwitchProtocolEventArgs args)
        {
            logger.For().Info("The current protocol for {entitlement}: {protocol}", args.EntitlementId, args.ExistingProtocol);
        }

        public virtual void OnServerTimeout(BrokerTimeoutEventArgs args)
        {
            logger.For().Info("{server}", args.Server.Uri);
        }

        public virtual void OnServerTimeoutWarn(BrokerSessionTimeoutWarningEventArgs args)
        {
            logger.For().Info("{message}", args.WarningMessage);
        }

        public virtual void OnServerUnlocking(IServer server)
        {
            logger.For().Info("{server}", server.Uri);
        }

        public virtual void OnServerWarning(ServerGeneralWarningEventArgs args)
        {
            logger.For().Warn("{Message}", args.Message);
        }

        public virtual void OnSessionConnected(ISession session)
        {
            logger.For().Info("{id}", session?.Id);
        }

        public virtual void OnSessionDisconnected(SessionDisconnectedEventArgs args)
        {
            var session = args.Session;
            // True only when the session's disconnect reason is SessionOperation. A null session
            // or HorizonSession yields false.
            var isSessionStolen = session?.HorizonSession?.DisconnectedReason == SDK.HorizonSessionDisconnectReason.Code.SessionOperation;
            var sessionDisconnectError = args.Error;

            // Gives such a disconnect a reconnect message when it arrives without error text, so
            // it is not silently dropped by the empty-message check below. An error text that is
            // already present is kept.
            if (string.IsNullOrEmpty(sessionDisconnectError) && isSessionStolen)
            {
                sessionDisconnectError = Resources.SessionDisconnectedForReconnect_Text;
            }
            // Logs the inputs of the decision before any early return, so suppressed notifications
            // can still be traced.
            logger.For().Info("OnSessionDisconnected notification decision: isSessionStolen={isSessionStolen}, InPrelaunchMode={inPrelaunchMode}, error={error}", isSessionStolen, session?.InPrelaunchMode, sessionDisconnectError);

            // A notification needs both a session outside prelaunch mode and non-empty message
            // text. For example, an empty error with a reason other than SessionOperation sends
            // nothing.
            if (!session.InPrelaunchMode && !string.IsNullOrEmpty(sessionDisconnectError))
            {
                if (SuppressDisconnectNotification)
                {
                    logger.For().Info("The disconnection message '{ErrorMsg}' is suppressed for this application mode.", sessionDisconnectError);
                    return;
                }

                // Comparing with true means an unset policy does not suppress the message.
                if (groupPolicies.DisableDisconnectMessages == true)
                {
                    logger.For().Info("The disconnection message {ErrorMsg} is disabled by group policy.", sessionDisconnectError);
                    return;
                }

                // Desktop sessions get a title that names the session; application sessions share
                // one fixed title.
                string title = session.IsDesktop ? string.Format(Resources.RemoteDesktopDisconnected_Text, session.Name) : Resources.RemoteApplicationDisconnected_Text;
                logger.For().Info("Sending disconnect notification: {title} - {error}", title, sessionDisconnectError);
                notificationService.SendNotification(title, sessionDisconnectError, new UriBuilder("renvivan-horizon", "notification").Uri);
            }
        }

        public virtual void OnSessionLaunchCancelled(IServer server)
        {
            logger.For().Info("{server}", server.Uri);
        }

        public virtual void OnSessionLaunchFailed(LaunchFailedEventArgs args)
        {
            logger.For().Error("{error}", args.ErrorMessage);
        }

        public virtual void OnSessionLaunching(SessionLaunchingEventArgs args)
        {
            logger.For().Debug("{entitlement}", args.Entitlement.Name);
        }

        public virtual void OnSmartCardRemoved(IServer server)
        {
            logger.For().Info("{server}", server.Uri);
        }

        public virtual void OnOOBEComplete()
        {
            logger.For().Info("OOBE completed");
        }

        public virtual void OnNetworkValidationFailed(NetworkValidationFailedEventArgs args)
        {
            logger.For().Info("{Message}", args.Message);
        }

        public virtual void OnClientRestart()
        {
            logger.For().Info("Client is restarting");
        }

        public virtual void OnKeyloggerBlockingNotSatisfied()
        {
            logger.For().Info("Keylogger blocking is not satisfied");
        }
    }
}
