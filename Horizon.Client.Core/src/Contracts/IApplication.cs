/*
 * Declares the application-level contracts. IApplication adds to IHorizonUIThread: show and hide,
 * deferring the main window, reporting unhandled exceptions, shutting down with an optional
 * ExitCode, and a keyed lookup. IApplicationInstance tests for or blocks duplicate processes.
 * IApplicationService exposes startup, shutdown and quit-code members and receives the client's
 * callbacks, grouped by origin: client window actions, server tasks, session tasks, network and
 * restart. Each callback receives an IServer, an ISession or an argument type from the Events
 * namespace, and the settings callbacks receive Prism NavigationParameters.
 */
using System;
using Horizon.Client.SDK;
using Prism.Regions;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of an application with encapsulation of GUI thread, main
   /// window, exit code, etc.
   /// </summary>
   public interface IApplication : IHorizonUIThread
   {
      string UserModelId { get; }

      /// <summary>
      /// IsDesktopApplication and IsMobileApplication are two separate flags, so callers should
      /// read the one they need rather than negate the other.
      /// </summary>
      Boolean IsDesktopApplication { get; }

      Boolean IsMobileApplication { get; }

      /// <summary>
      /// Shows the application instance.
      /// </summary>
      void Show();

      /// <summary>
      /// Hides the application instance.
      /// </summary>
      void Hide();

      /// <summary>
      /// Defers main window.
      /// </summary>
      /// <param name="deferred"><see langword="true"/> to defer.</param>
      void DeferMainWindow(Boolean deferred);

      /// <summary>
      /// source names where the exception was caught; it is passed together with the exception
      /// itself.
      /// </summary>
      void OnUnhandledException(String source, Exception e);

      /// <summary>
      /// code is nullable, in line with IApplicationService.QuitCode, which documents null as OK.
      /// clientAlreadyShutDown defaults to false, so a caller whose client is already shut down
      /// must pass true itself.
      /// </summary>
      void Shutdown(ExitCode? code, Boolean clientAlreadyShutDown = false);

      /// <summary>
      /// Both this indexer and Lookup&lt;T&gt; take an untyped object key; the indexer returns
      /// object, so callers must cast, while Lookup&lt;T&gt; returns the requested type directly.
      /// </summary>
      object this[object key] { get; }

      T Lookup<T>(object key);
   }

   /// <summary>
   /// Interface of a process running instance.
   /// </summary>
   public interface IApplicationInstance : IDisposable
   {
      /// <summary>
      /// Tests or runs multiple instance.
      /// </summary>
      /// <param name="blocking">A value to block the multiple instance or <see langword="null"/> to detect duplicate instance.</param>
      /// <returns><see langword="true"/> if it is the only instance.</returns>
      Boolean BlockMultipleInstances(Boolean? blocking);
   }

   /// <summary>
   /// Apart from Startup, RequestShutdown, Shutdown and the property getters, members are void
   /// notifications named On…, so results cannot flow back to the caller through them.
   /// </summary>
   public interface IApplicationService
   {
      bool CanShowMainWindow { get; }

      /// <summary>
      /// The code the process ends with when the client quits; null for OK.
      /// </summary>
      ExitCode? QuitCode { get; }

      /// <summary>
      /// Startup reports its outcome as a bool, while Shutdown and OnExit return nothing.
      /// </summary>
      bool Startup();

      /// <summary>
      /// forcibly is the only parameter that separates RequestShutdown from the parameterless
      /// Shutdown.
      /// </summary>
      void RequestShutdown(bool forcibly);

      void Shutdown();

      void OnExit();

      void OnClientShow();

      void OnClientHide();

      void RestoreWindowCrossPlatform();

      void OnClientAbout();

      void OnClientSettings(NavigationParameters parameters);

      void OnNewServerAdding();

      void OnNewServerCancelled();

      // IServerTasks.

      void OnServerConnecting(IServer server);

      void OnServerConnected(IServer server);

      void OnServerConnectionFailed(Events.ConnectionFailedEventArgs args);

      void OnServerAuthenticate(Events.ServerAuthenticateEventArgs args);
 
      void OnServerAuthenticating(Events.ServerAuthenticatingEventArgs args);

      void OnServerUnlocking(IServer server);

      void OnServerRefreshed(IServer server);

      void OnServerEntitlements(IServer server);

      void OnServerSettings(NavigationParameters parameters);

      void OnServerReAuthCanceled(IServer server);

      void OnServerCertificateError(Events.ServerCertificateErrorEventArgs args);

      void OnServerNotInComplianceError(Events.NotInComplianceErrorEventArgs args);

      void OnServerAuthenticationFailed(Events.ServerAuthenticationFailedEventArgs args);

      void OnServerShortcutsConfirm(IServer server);

      void OnServerLoggingOffDesktop(Events.LogoffDesktopRequestEventArgs args);

      void OnServerResetingDesktop(Events.ResetDesktopRequestEventArgs args);

      void OnServerRestartingDesktop(Events.RestartDesktopRequestEventArgs args);

      void OnServerDesktopActionNotAllowed(Events.DesktopActionNotAllowedEventArgs args);

      void OnServerRestrictClientVersionWarn(Events.ClientVersionWarningEventArgs args);

      void OnServerError(Events.ServerGeneralErrorEventArgs args);

      void OnUnsupportedVersionError(Events.BrokerUnsupportedVersionErrorEventArgs args);

      void OnServerWarning(Events.ServerGeneralWarningEventArgs args);

      void OnServerSwitchProtocol(Events.SwitchProtocolEventArgs args);

      /// <summary>
      /// Unlike its neighbours, this notification carries no server or argument object.
      /// </summary>
      void OnServerEntitlementNotFound();

      void OnServerDisconnectRequest(Events.ServerDisconnectRequestEventArgs args);

      void OnServerLoaded(IServer server);

      void OnServerIdleTimeoutWarn(Events.IdleTimeoutWarningEventArgs args);

      void OnServerIdleTimeout(IServer server);

      void OnServerTimeoutWarn(Events.BrokerSessionTimeoutWarningEventArgs args);

      void OnServerTimeout(Events.BrokerTimeoutEventArgs args);

      void OnCodeMonitorError(Events.CodeMonitorErrorEventArgs args);

      void OnResumingFromWakeUpProgress(Events.ResumingFromWakeUpProgressEventArgs args);

      void OnResumingFromWakeUpWarning(Events.ResumingFromWakeUpWarningEventArgs args);

      void OnSmartCardRemoved(IServer server);

      void OnServerLoggingOut(IServer server);

      void OnServerLoggedIn(IServer server);

      void OnServerLoggedOut(IServer server);

      // ISessionTask.

      void OnSessionLaunching(Events.SessionLaunchingEventArgs args);

      void OnSessionLaunchFailed(Events.LaunchFailedEventArgs args);

      void OnSessionLaunchCancelled(IServer server);

      /// <summary>
      /// The parameter is named args but its type is ISession, not an Events argument type.
      /// </summary>
      void OnSessionConnected(ISession args);

      void OnSessionDisconnected(Events.SessionDisconnectedEventArgs args);

      // Network.
      void OnOOBEComplete();

      void OnNetworkValidationFailed(Events.NetworkValidationFailedEventArgs args);
      
      // ClientRestart.
      void OnClientRestart();

      void OnKeyloggerBlockingNotSatisfied();
   }
}
