/*
 * Runs the client for the install-shortcuts-then-quit job. It starts the client and server
 * services and waits until shortcuts are installed and application associations registered, then
 * shuts the server service down. Every failure path (connecting, certificate, authentication or a
 * general server error) records a code in the inherited exitCode and shuts down the same way.
 * Completion events arrive on the UI thread, so the two done flags are set and checked one handler
 * at a time.
 */
using Avalonia;
using Avalonia.Platform;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Microsoft.Extensions.Localization;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Collections.Generic;

namespace Horizon.Client.Services;

internal class AppMgtAppService : BaseApplicationService
{
    private readonly IEventAggregator eventAggregator;
    private readonly ILogger? logger;
    private readonly IClientService clientService;
    private readonly IServerService serverService;

    /// <summary>
    /// Kept so Shutdown can dispose the tokens, which ends both subscriptions.
    /// </summary>
    private List<SubscriptionToken> subscriptionTokens = new();
    /// <summary>
    /// Set once and never cleared. The run ends when both flags are true, in whichever order their
    /// events arrive.
    /// </summary>
    private bool isShortcutsInstallDone = false;
    private bool isAppAssociationRegisterDone = false;
    
    public AppMgtAppService(
        IApplication app,
        IEventAggregator eventAggregator,
        IClientService clientService,
        IServerService serverService,
        IStringLocalizer localizer,
        INotificationService notificationService,
        ILoggerFactory loggerFactory,
        IGroupPolicies groupPolicies)
        : base(loggerFactory, groupPolicies, notificationService)
    {
        logger = loggerFactory.GetLogger<AppMgtAppService>();
        this.eventAggregator = eventAggregator;
        this.serverService = serverService;
        this.clientService = clientService;
    }
  

    public override bool Startup()
    {
        logger?.For().Debug("Starting {service} ...", nameof(AppMgtAppService));

        // On failure nothing is subscribed and the server service is not started.
        if (!clientService.Startup())
        {
            return false;
        }

        // Subscribing before serverService.Startup means completion events raised once the server
        // service runs are caught.
        subscriptionTokens.Add(eventAggregator.GetEvent<ShortcutsUpdatedEvent>().Subscribe(OnShortcutsInstallDone, ThreadOption.UIThread));
        subscriptionTokens.Add(eventAggregator.GetEvent<AppAssociationUpdatedEvent>().Subscribe(OnAppAssociationRegisterDone, ThreadOption.UIThread));

        serverService.Startup();
        return true;
    }

    public override void Shutdown()
    {
        serverService.Shutdown(true);

        foreach(var token in subscriptionTokens)
        {
            token.Dispose();
        }
        // Clearing lets a later Startup collect fresh tokens without disposing old ones twice.
        subscriptionTokens.Clear();
    }

    public override void OnServerLoggedOut(IServer server)
    {
        logger?.For().Debug("{server}", server?.Uri);

        serverService.Shutdown(true);
    }

    public override void OnServerShortcutsConfirm(IServer server)
    {
        base.OnServerShortcutsConfirm(server);
        // After the base handling, confirms the shortcut install itself with true rather than
        // waiting for the user.
        server.UserConfirmedShortcutsInstall(true);
    }

    public override void OnServerConnecting(IServer server)
    {
        logger?.For().Debug("{server}", server.Uri);
        server.EnforcedLaunchEnabled = false;
    }

    public override void OnServerConnectionFailed(ConnectionFailedEventArgs args)
    {
        logger?.For().Error("{Error}", args.Error);
        exitCode = ExitCode.ServerConnetionFailed;
        serverService.Shutdown(true);
    }

    public override void OnServerAuthenticationFailed(ServerAuthenticationFailedEventArgs args)
    {
        logger?.For().Error("{Error}", args.Error);
        exitCode = ExitCode.AuthFailure;
        serverService.Shutdown(true);
    }

    public override void OnServerAuthenticate(ServerAuthenticateEventArgs args)
    {
        var authentication = args.Authentication;
        // Only a non-empty Error counts as failure; a null or empty one leaves the run going.
        if (!string.IsNullOrEmpty(authentication.Error))
        {
            logger?.For().Error("{Error}", authentication.Error);
            exitCode = ExitCode.AuthFailure;
            serverService.Shutdown(true);
        }
    }

    public override void OnServerCertificateError(ServerCertificateErrorEventArgs args)
    {
        // Only a self-signed certificate under the warn-and-allow mode goes on; an untrusted
        // certificate ends the run.
        if (args.ErrorCode == SDK.HorizonCertificateErrorCode.WarnButProceed)
        {
            logger?.For().Warn("Self-signed certificate detected in {Url}.", args.Url);
            // When Server is null, nothing proceeds, nothing shuts down and the exit code is
            // unchanged.
            args.Server?.ProceedToConnection(args.SecondaryConnection);
        }
        else
        {
            logger?.For().Error("Failed to connect to '{Url}' for error '{Error}'", args.Url, args.Error);
            exitCode = ExitCode.CertificateError;
            serverService.Shutdown(true);
        }
    }
    private void OnShortcutsInstallDone(ShortcutsUpdatedEventArgs args)
    {
        // A false IsInstalled is ignored and the flag stays false, so the run keeps waiting.
        if (!args.IsInstalled)
        {
            return;
        }

        logger?.For().Info("Installing shortcuts done.");
        isShortcutsInstallDone = true;
        // Trace: if shortcuts finish first, this flag is set and the association flag is still
        // false, so nothing happens. When the association event arrives, it sees this flag and
        // shuts down.
        if (isAppAssociationRegisterDone)
        {
            logger?.For().Info("All of operations for InstallShortcutsThenQuit done, quits client now.");
            serverService.Shutdown(true);
        }
    }

    private void OnAppAssociationRegisterDone(AppAssociationUpdatedEventArgs args)
    {
        if (!args.IsRegistered)
        {
            return;
        }

        logger?.For().Info("Installing application association done.");
        isAppAssociationRegisterDone = true;
        if (isShortcutsInstallDone)
        {
            logger?.For().Info("All of operations for InstallShortcutsThenQuit done, quits client now.");
            serverService.Shutdown(true);
        }
    }

    public override void OnServerError(ServerGeneralErrorEventArgs args)
    {
        logger?.For().Error("{Error}", args.Message);
        // The exit code comes from the event itself, not a fixed value.
        exitCode = args.ExitCode;
        serverService.Shutdown(true);
    }
}
