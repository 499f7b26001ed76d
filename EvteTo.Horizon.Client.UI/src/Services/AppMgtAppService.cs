/*
 * Runs the client without a main window to carry out a fixed job. It initializes the client,
 * subscribes to shortcut and application-association completion events, and starts the server
 * service. It then logs in automatically and stops the server service once both completion events
 * have reported success. Any connection, login, certificate or general server error records an
 * exit code and stops the server service at once. The two completion handlers each set their own
 * flag, and whichever arrives second triggers the shutdown, so their order does not matter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using EvteTo.Horizon.Client.SdkExtensions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.UI.Contracts;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Extensions;

namespace EvteTo.Horizon.Client.UI.Services;

internal class AppMgtAppService : BaseApplicationService
{
    private readonly IEventAggregator                   eventAggregator;
    private readonly ILogger logger;
    /// <summary>
    /// Set only by a ShortcutsUpdatedEvent whose IsInstalled is true, and never reset afterwards.
    /// </summary>
    private          bool                               isShortcutsInstallDone;
    private          bool                               isAppAssociationRegisterDone;
    /// <summary>
    /// Returns null, so this service supplies no window of its own.
    /// </summary>
    protected override Window?                          MainWindow => null;
    protected override ILogger Logger => this.logger;

    /// <summary>
    /// Holds both subscription tokens so that OnClientQuit can unsubscribe them.
    /// </summary>
    private List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

    public AppMgtAppService(IApplication app, IEventAggregator eventAggregator, IClientService clientService,
                            IServerService serverService, IStringLocalizer localizer, INotificationService notificationService)
            : base(app, clientService, serverService, localizer, notificationService)
    {
        this.logger = app.GetLogger<AppMgtAppService>();
        this.eventAggregator = eventAggregator;
    }

    public override void Startup()
    {
        logger.For().Debug("Starting {service} ...", nameof(AppMgtAppService));
        // A failed initialization sends control through the quit path.
        if (!clientService.Initialize())
        {
            OnClientQuit();
        }

        // With ThreadOption.UIThread, both handlers run on the UI thread, so the two completion
        // flags are read and written from a single thread.
        subscriptionTokens.Add(eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Subscribe(this.OnShortcutsInstallDone, ThreadOption.UIThread));
        subscriptionTokens.Add(eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Subscribe(this.OnAppAssociationRegisterDone, ThreadOption.UIThread));
        serverService.Startup();
    }

    public override void Shutdown()
    {
        serverService.Shutdown(isClientStopped: true);
    }

    public override void OnClientQuit()
    {
        // Disposing a token removes its subscription. Clearing the list afterwards means a second
        // quit finds nothing left to dispose.
        foreach (var subscriptionToken in subscriptionTokens)
        {
            subscriptionToken.Dispose();
        }

        subscriptionTokens.Clear();

        base.OnClientQuit();
    }

    public override void OnServerLoggedOut(IServer server)
    {
        logger.For().Debug("{server}", server?.Uri);
        serverService.Shutdown(isClientStopped: true);
    }

    public override void OnServerShortcutsConfirm(IServer server)
    {
        base.OnServerShortcutsConfirm(server);
        // Approves the shortcut install directly, after the base handling has run, with no user
        // prompt.
        server.UserConfirmedShortcutsInstall(approved: true);
    }

    public override void OnServerConnecting(IServer server)
    {
        logger.For().Debug("{server}", server.Uri);
        // Turns off enforced launch for this server before the connection proceeds.
        server.EnforcedLaunchEnabled = false;
    }

    public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
    {
        logger.For().Error("{Error}", args.Error);
        // Each failure handler follows the same pattern: it records a specific exit code, then
        // stops the server service with isClientStopped set to true.
        exitCode = ExitCode.UnableToConnectTheServer;
        serverService.Shutdown(isClientStopped: true);
    }

    public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
    {
        logger.For().Error("{Error}", args.Error);
        exitCode = ExitCode.LoginFailed;
        serverService.Shutdown(isClientStopped: true);
    }

    public override void OnServerAuthenticate(IAuthenticationScreen screen)
    {
        logger.For().Info("{Screen}", screen.Name);
        // If the screen already carries an error, the run ends with LoginFailed and no auto-login
        // is attempted.
        if (!string.IsNullOrEmpty(screen.Error))
        {
            logger.For().Error("{Error}", screen.Error);
            exitCode = ExitCode.LoginFailed;
            serverService.Shutdown(isClientStopped: true);
            return;
        }

        // Tries an unattended login using groupPolicies, passing "AnonymousAuth" in a list and
        // allowAnonymous set to false. If this fails, the returned message is logged and the run
        // ends with UserConfirmationError.
        if (!screen.AutoLogin(groupPolicies, out var errorMessage,
                              new List<string>
                              {
                                  "AnonymousAuth"
                              },
                              allowAnonymous: false))
        {
            logger.For().Error("{Error}", errorMessage);
            exitCode = ExitCode.UserConfirmationError;
            serverService.Shutdown(isClientStopped: true);
        }
    }

    public override void OnServerCertificateError(ServerCertificateErrorEventArgs args)
    {
        // Only a self-signed certificate goes on; one chained to an unknown root CA ends the run.
        if (args.PeerCertificateErrorCode is PeerCertificateErrorCode.SSL_PEER_CERTIFICATE)
        {
            logger.For().Warn("Self-signed certificate detected in {Url}.", args.Url);
            // When Server is null, the null-conditional operator skips the call and no connection
            // proceeds.
            args.Server?.ProceedToConnection(args.SecondaryConnection);
        }
        else
        {
            logger.For().Error("Failed to connect to '{Url}' for error '{Error}'", args.Url, args.Error);
            exitCode = ExitCode.ClientUiCertEvaluation;
            serverService.Shutdown(isClientStopped: true);
        }
    }

    private void OnShortcutsInstallDone(ShortcutsUpdatedEventArgs args)
    {
        // A report that is not installed is ignored, which leaves the flag false, so shutdown
        // keeps waiting.
        if (!args.IsInstalled)
        {
            return;
        }

        logger.For().Info("Installing shortcuts done.");
        isShortcutsInstallDone = true;

        // For example, if the association event arrives first, it sets its flag and sees shortcuts
        // not yet done, so nothing happens. When the shortcuts event arrives later, it finds both
        // flags true and shuts down.
        if (isAppAssociationRegisterDone)
        {
            logger.For().Info("All of operations for InstallShortcutsThenQuit done, quits client now.");
            serverService.Shutdown(isClientStopped: true);
        }
    }

    private void OnAppAssociationRegisterDone(AppAssociationUpdatedEventArgs args)
    {
        if (!args.IsRegistered)
        {
            return;
        }

        logger.For().Info("Installing application association done.");
        isAppAssociationRegisterDone = true;

        if (isShortcutsInstallDone)
        {
            logger.For().Info("All of operations for InstallShortcutsThenQuit done, quits client now.");
            serverService.Shutdown(isClientStopped: true);
        }
    }

    public override void OnServerError(ServerGeneralErrorEventArgs args)
    {
        logger.For().Error("{Error}", args.Message);
        // Here the exit code comes from the event args rather than from a fixed ExitCode value.
        exitCode = args.ExitCode;
        serverService.Shutdown(isClientStopped: true);
    }
}
