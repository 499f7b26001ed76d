/*
 * Wraps Prism region navigation with per-region postponement and pausing. SetPending stores a
 * navigation for a region that is not ready yet, keeping one entry per region, with the latest
 * replacing earlier ones. SetReady then replays that stored entry in place of its own target.
 * PauseNavigation adds a region to a set that makes NavigateTo drop requests until
 * ResumeNavigation removes it, and dropped requests are not queued. The active-view checks compare
 * runtime type names of active views with the requested view name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Regions;
using Microsoft.Extensions.Logging;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.Services;

public class RegionService : IRegionService
{
    private readonly IRegionManager regionManager;

    private readonly ILogger logger;

    private readonly IViewObserver viewObserver;

    private readonly Dictionary<string, KeyValuePair<string, NavigationParameters?>> pendingNavigations = new Dictionary<string, KeyValuePair<string, NavigationParameters?>>();

    private readonly HashSet<string> pausedNavigations = new HashSet<string>();

    public RegionService(ILoggerFactory loggerFactory, IRegionManager regionManager, IViewObserver viewObserver)
    {
        logger = loggerFactory.GetLogger<RegionService>();
        this.regionManager = regionManager;
        this.viewObserver = viewObserver;
    }

    private void SetPending(string regionName, string target, NavigationParameters? parameters)
    {
        logger.For(nameof(SetPending)).Info("{Region} is not ready, navigating to {View} is postponed", regionName, target);

        pendingNavigations[regionName] = new KeyValuePair<string, NavigationParameters?>(target, parameters);
    }

    public bool IsActiveView(string regionName, string viewName)
    {
        // Only the first active view is compared, by its type name, so an active view of class
        // HomeView matches the name HomeView.
        return regionManager?.Regions?.ContainsRegionWithName(regionName) == true && regionManager.Regions[regionName]?.ActiveViews?.FirstOrDefault()?.GetType().Name == viewName;
    }

    public bool HasActiveView(string regionName)
    {
        if (regionManager?.Regions?.ContainsRegionWithName(regionName) != true)
        {
            return false;
        }

        return regionManager.Regions[regionName]?.ActiveViews?.Any() == true;
    }

    public void RemoveRedundantView(string regionName, string viewName)
    {
        if (regionManager?.Regions?.ContainsRegionWithName(regionName) != true)
        {
            return;
        }

        // The matches are copied into a list first, so stepping back in the journal does not alter
        // the sequence being walked; the journal goes back once for each matching view.
        var views = regionManager.Regions[regionName].ActiveViews.Where(v => v.GetType().Name == viewName).ToList();

        foreach (var view in views)
        {
            regionManager.Regions[regionName].NavigationService.Journal.GoBack();
        }
    }

    public void SetReady(string regionName, string target, NavigationParameters? parameters = null)
    {
        // A pending target takes precedence and the target passed in is ignored; the entry is
        // removed before navigating so that it runs only once.
        if (pendingNavigations.ContainsKey(regionName))
        {
            var pending = pendingNavigations[regionName];
            pendingNavigations.Remove(regionName);
            logger.For(nameof(SetReady)).Info("{Region} is ready and navigating to {View}", regionName, target);
            NavigateTo(pending.Key, regionName, pending.Value);
        }
        else
        {
            NavigateTo(target, regionName, parameters);
        }
    }

    public void NavigateTo(string target, string regionName, NavigationParameters? parameters = null)
    {
        // A paused region drops the request without logging, and nothing is kept for later.
        if (pausedNavigations.Contains(regionName) == true)
        {
            return;
        }

        // A request with parameters goes through even to the view already active; only
        // parameterless repeats of the active view are skipped.
        if ((parameters == null || parameters.Count == 0) && IsActiveView(regionName, target))
        {
            logger.For(nameof(NavigateTo)).Debug(
                "Skipping redundant parameterless navigation to {View} on {Region}", target, regionName);
            return;
        }

        Horizon.Client.Extensions.RegionManagerExtensions.RequestNavigate(regionManager, logger, viewObserver, regionName, target, parameters);
    }

    public void PauseNavigation(string regionName)
    {
        logger.For(nameof(PauseNavigation)).Info("Navigation of {Region} is paused", regionName);
        // Adding a region that is already in the set has no effect, so a single Resume undoes
        // several Pause calls.
        pausedNavigations.Add(regionName);
    }

    public void ResumeNavigation(string regionName)
    {
        logger.For(nameof(ResumeNavigation)).Info("Navigation of {Region} is resumed", regionName);
        pausedNavigations.Remove(regionName);
    }
}
