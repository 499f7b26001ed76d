/*
 * Connects a session to a remote window. Remote-context settings are applied from group policy,
 * server and user preferences, then a view model is created through the container and asked to
 * connect. Post-connect settings are applied only on success. A group policy value, when set,
 * takes precedence over the preferences.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.ViewModels.Remote;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using System.Diagnostics.CodeAnalysis;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace Horizon.Client.Services;

public class SessionConnectionService : ISessionConnectionService
{
    private readonly IClientService clientService;
    private readonly IContainerExtension container;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly ILogger logger;

    public SessionConnectionService(IClientService clientService,
                                    IContainerExtension container,
                                    IGroupPolicies groupPolicies,
                                    ILoggerFactory loggerFactory,
                                    IPreference preference)
    {
        this.clientService = clientService;
        this.container = container;
        this.groupPolicies = groupPolicies;
        logger = loggerFactory.GetLogger<SessionConnectionService>();
        this.preference = preference;
    }

    [return: NotNullIfNotNull(nameof(session))]
    public ISessionConnection? Connect(ISession session)
    {
        // Runs first so the remote context already carries these settings when the view model
        // connects.
        SetupSessionBeforeConnect(session);
        // Resolves a factory delegate from the container and invokes it with the session,
        // producing the view model that owns the remote window and is returned as the connection.
        var viewModel = container.Resolve<Func<ISession, RemoteWindowViewModel>>().Invoke(session);
        if (viewModel.Connect())
        {
            SetupSessionAfterConnect(session);
            return viewModel;
        }

        // A failed connect skips post-connect setup and yields null.
        return null;
    }

    /// <summary>
    /// Adjust session remote context settings before connecting
    /// </summary>
    /// <param name="session">The session object</param>
    protected virtual void SetupSessionBeforeConnect(ISession session)
    {
        var server = session.Server;
        var remoteContext = session.RemoteContext;
        // Policy wins when set. Otherwise application sessions use the server's app-scaling
        // preference and desktops use the session preference. The server! here assumes an
        // application session always has a server.
        remoteContext.AllowDisplayScaling = groupPolicies.AllowDisplayScaling ??
            (session.IsApplication ? server!.ServerPreference.IsAppScalingEnabled : session.Preference.AllowDisplayScaling);
        var entitlement = server?.LookupEntitlement(session.Id);
        if (entitlement is not null)
        {
            var redirectUrls = entitlement.GetRedirectUrls();
            if (redirectUrls is not null)
            {
                foreach (var redirectUrl in redirectUrls)
                {
                    session.RemoteContext.AddRedirectUrl(redirectUrl);
                }
                // Redirect URLs are moved onto the remote context and then cleared on the
                // entitlement, so they are handed over once.
                entitlement.ClearRedirectUrls();
            }
            session.AutoConnectUsbOnStartup = entitlement.AutoConnectUsbOnStartup;
            session.AutoConnectUsbOnInsert = entitlement.AutoConnectUsbOnInsert;
        }
        // Fallback order: group policy, then the server's parametric preference, then the global
        // preference.
        session.RemoteContext.ClientEnableMMR = groupPolicies.ClientEnableMMR ??
            server?.ParametricPreference?.EnableMMR ?? preference.EnableMMR;
        session.RemoteContext.SetEnableWebRTCRedirection(groupPolicies.EnableWebRTCRedirection ?? preference.IsWebRTCRedirectionEnabled);
        // Folders are shared only when the effective disable flag is false. A policy that is set
        // overrides the user's preference in either direction.
        if (!(groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection))
        {
            session.RemoteContext.SetFolderRedirection(preference.SharingAccessRemovable, preference.SharingDirectories);
        }
        if (session.IsDesktop)
        {
            // Desktop sessions only. With no policy, the stored session mode is cast to the enum;
            // policy true forces All and false forces None.
            session.RemoteContext.SetAutoSyncToggleKeysMode(
                groupPolicies.AutoSyncToggleKeys is null ? (HorizonToggleKeysSyncMode)session.Preference.AutoSyncToggleKeysMode :
                groupPolicies.AutoSyncToggleKeys.Value ? HorizonToggleKeysSyncMode.All : HorizonToggleKeysSyncMode.None);
        }
    }

    /// <summary>
    /// Adjust session remote context settings after connected
    /// </summary>
    /// <param name="session">The session object</param>
    protected virtual void SetupSessionAfterConnect(ISession session)
    {
        var server = session.Server;

        // Same source split as display scaling: the server preference for applications, the
        // session preference for desktops.
        var isLocalIMEEnabled = session.IsApplication
            ? server!.ServerPreference.IsLocalIMEEnabled
            : session.Preference.IsLocalIMEEnabled;

        // If the endpoint has local IME enabled, the session gets it forced on even when its
        // preference says off.
        if (clientService.IsLocalIMEEnabledInEndPoint && !isLocalIMEEnabled)
        {
            logger.For().Warn("Local IME is enabled in endpoint, to avoid blocking input, enable local IME implicitly");
            isLocalIMEEnabled = true;
        }

        session.RemoteContext.SetLocalIMEEnable(isLocalIMEEnabled);

        // Collaboration sessions follow the server's shadow fit-to-viewer setting. When that
        // setting is off, fit-to-viewer is left untouched.
        if (session.IsCollaboration && session.Server.ServerPreference.ShadowSessionFitToViewer)
            session.RemoteContext.SetFitToViewer(true);
    }
}
