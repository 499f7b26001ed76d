/*
 * Requests navigation to a server's settings pages and reports which settings page is current.
 * NavigateToPage records the requested setting type, packs the server, category and id into
 * navigation parameters, and publishes them as a ServerSettingsNavigationEvent.
 * IsCurrentSettingType compares against the last recorded type, which stays null until the first
 * navigation. The region checks look at MainRegion or a named region by the runtime type names of
 * active views.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Events;
using Prism.Regions;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.UI;

#pragma warning disable CS8714
namespace Horizon.Client.Services;

public class ServerSettingsService : IServerSettingsService
{
    private readonly IEventAggregator eventAggregator;

    private SettingType? currentSettingType;

    private readonly IRegionManager regionManager;

    private IEnumerable<KeyValuePair<string, object>> CreateParameters(IServer server, SettingType settingType, string? id)
    {
        var queries = new Dictionary<string, object>();
        queries.Add("Server", server);
        queries.Add("Category", settingType);
        // The id may be null, and the dictionary still holds the Id key with a null value.
        queries.Add("Id", id);

        return queries;
    }

    public IDialog? ShowDialog(IServer server, SettingType settingType, string? name)
    {
        var dialog = null as IDialog;

        return dialog;
    }
    public void NavigateToPage(IServer server, SettingType settingType, string? id = null)
    {
        currentSettingType = settingType;

        var parameters = new NavigationParameters();

        parameters.FromParameters(CreateParameters(server, settingType, id));

        eventAggregator?.GetEvent<ServerSettingsNavigationEvent>().Publish(parameters);
    }

    public void RemoveRedundantView()
    {
        if (regionManager?.Regions?.ContainsRegionWithName("MainRegion") != true)
        {
            return;
        }

        // The matches are listed first, and then the MainRegion journal goes back one step for
        // each ServerSettingsView found.
        var views = regionManager.Regions["MainRegion"].ActiveViews.Where(v => v.GetType().Name == "ServerSettingsView").ToList();

        foreach (var view in views)
        {
            regionManager.Regions["MainRegion"].NavigationService.Journal.GoBack();
        }
    }

    public bool IsCurrentPage(string regionName, string viewName)
    {
        if (regionManager?.Regions?.ContainsRegionWithName(regionName) != true)
        {
            return false;
        }

        // Unlike a check of the first view only, any active view with that type name counts.
        return regionManager.Regions[regionName].ActiveViews.Any(v => v.GetType().Name == viewName);
    }

    public bool IsCurrentSettingType(SettingType settingType)
    {
        return currentSettingType == settingType;
    }

    public ServerSettingsService(IEventAggregator eventAggregator, IRegionManager regionManager)
    {
        this.eventAggregator = eventAggregator;
        this.regionManager = regionManager;
    }
}
