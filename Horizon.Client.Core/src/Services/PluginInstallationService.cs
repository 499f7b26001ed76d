/*
 * Tracks plugin update state for one server at a time. Start binds the server and its preference
 * object and subscribes to the install-info-ready event. Stop disposes the subscriptions and
 * clears the cached plugins, the preference and the server, after which Start can bind again. The
 * plugin list is fetched lazily and cached, replaced by UpdatePlugins, and filled when the ready
 * event arrives if it is still empty. DelayInstall and InstallPlugins write the delay time that
 * IsDelayingFileInstallation compares with the current UTC time.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;

namespace Horizon.Client.Services;

public class PluginInstallationService : IPluginInstallationService
{
    private readonly IClientApplicationStartupMode startupMode;

    private readonly IDialogService dialogService;

    private readonly IEventAggregator eventAggregator;

    private readonly IGroupPolicies groupPolicies;

    private readonly ILogger logger;

    private IServerPreference? preference;

    private IServer? server;

    private IList<IHorizonPluginInfo>? plugins;

    private List<SubscriptionToken> subscriptionTokens = new List<SubscriptionToken>();

    private bool IsDelayingFileInstallation()
    {
        return System.DateTime.UtcNow < preference!.PluginUpdateDelayToTime;
    }


    /// <summary>
    /// True only when a list is loaded and it contains at least one plugin.
    /// </summary>
    public bool PluginsAvailable => plugins?.Any() == true;


    /// <summary>
    /// Also true when no list is loaded, because a null result does not equal true; it is false
    /// only when some loaded plugin is not up to date.
    /// </summary>
    public bool ArePluginsUpToDate => plugins?.Any(info => !info.UpToDate) != true;


    /// <summary>
    /// Returns the cached list and fetches it from the server on first access; with no server
    /// bound, the result is null.
    /// </summary>
    public IList<IHorizonPluginInfo> Plugins => plugins ??= server?.GetPlugins();

    public void UpdatePlugins()
    {
        plugins = server?.GetPlugins();
    }

    private void OnInstallAllInfoReady(FileInstallInfoAllReadyEventArgs args)
    {
        plugins ??= server?.GetPlugins();
    }

    public void DelayInstall(DelayToMethod delayTo)
    {
        if (preference == null)
        {
            return;
        }

        // NoDelay sets the delay time to now, so the delay check fails at once; methods other than
        // NoDelay and NextWeek leave the preference unchanged.
        if (delayTo == DelayToMethod.NoDelay)
        {
            preference.PluginUpdateDelayToTime = System.DateTime.UtcNow;
            return;
        }

        var updateDelay = System.DateTime.UtcNow;
        if (delayTo == DelayToMethod.NextWeek)
        {
            try
            {
                // NextWeek stores the time seven days from now; if the addition throws, the error
                // is logged and the current time is stored instead.
                updateDelay = System.DateTime.UtcNow.AddDays(7);
            }
            catch (System.Exception error)
            {
                logger.LogError(error, "Set delay configuration error.");
            }
            preference.PluginUpdateDelayToTime = updateDelay;
            return;
        }
    }

    public bool InstallPlugins(IList<string> pluginIds)
    {
        // Returns false without touching the preference when no server is bound or the id list is
        // empty; otherwise it returns the server's own result.
        if (server == null)
        {
            return false;
        }

        if (pluginIds.Count == 0)
        {
            return false;
        }

        // Clear Delay flag when files installed actively.
        preference!.PluginUpdateDelayToTime = System.DateTime.UnixEpoch;
        return server!.StartPluginUpdate(pluginIds);
    }

    public PluginInstallationService(IClientApplicationStartupMode startupMode, IDialogService dialogService,
                                     IEventAggregator eventAggregator, IGroupPolicies groupPolicies, ILoggerFactory loggerFactory)
    {
        this.startupMode = startupMode;
        this.dialogService = dialogService;
        this.eventAggregator = eventAggregator;
        this.groupPolicies = groupPolicies;
        logger = loggerFactory.GetLogger<PluginInstallationService>();
    }

    public void Start(IServer server)
    {
        // A second Start while a server is bound is ignored, so Stop has to be called before
        // switching servers.
        if (this.server != null)
        {
            return;
        }

        if (server != null)
        {
            // The handler runs on the UI thread and the subscriber reference is kept alive; the
            // token is stored so that Stop can dispose it.
            subscriptionTokens.Add(eventAggregator.GetEvent<FileInstallInfoAllReadyEvent>().Subscribe(OnInstallAllInfoReady, ThreadOption.UIThread, true));

            this.server = server;
            preference = server.ServerPreference;
        }
    }

    public void Stop()
    {
        subscriptionTokens.ForEach(token =>
        {
            token?.Dispose();
        });
        subscriptionTokens.Clear();
        plugins = null;

        preference = null;

        server = null;
    }
}
