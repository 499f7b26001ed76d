/*
 * Wraps a Prism region manager with a breadcrumb journal per region. SetupRegion must run for a
 * region name before RequestNavigate or RequestBackTo, because both index the dictionary directly,
 * while ResetRegion and UpdateCurrentJournal quietly ignore unknown names. Each NavigationRegion
 * adds journal entries for titled navigations and trims the journal when going back. It forwards
 * the real navigation to the region manager with a callback that logs any navigation error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Regions;

namespace Horizon.Client.Services;

public class NavigationService : INavigationService
{
    private readonly ILogger logger;
    private readonly IRegionManager regionManager;
    /// <summary>
    /// Keyed by region name. SetupRegion is the only method that adds entries, and none are ever
    /// removed.
    /// </summary>
    private readonly Dictionary<string, NavigationRegion> regions = [];

    public NavigationService(ILoggerFactory loggerFactory, IRegionManager regionManager)
    {
        logger = loggerFactory.CreateLogger<NavigationService>();
        this.regionManager = regionManager;
    }

    public IRegionManager RegionManager => regionManager;

    /// <summary>
    /// The optional region manager is used only when the region is first created. The first call
    /// returns a freshly cleared journal; later calls return the existing journal with its entries
    /// intact.
    /// </summary>
    public IEnumerable<NavigationJournal> SetupRegion(string regionName, IRegionManager? regionManager = null)
    {
        if (!regions.TryGetValue(regionName, out NavigationRegion? region))
        {
            region = new NavigationRegion(regionManager ?? RegionManager, regionName);
            regions[regionName] = region;

            return region.Reset().Journal;
        }

        return region.Journal;
    }

    public void ResetRegion(string regionName)
    {
        if (regions.TryGetValue(regionName, out NavigationRegion? region))
        {
            region.Reset();
        }
    }

    public void ClearRegion(string regionName)
    {
        if (string.IsNullOrEmpty(regionName)) throw new ArgumentException("Region name cannot be null or empty", nameof(regionName));

        // Removes the views from the region manager's own region; the breadcrumb journal kept in
        // regions is left unchanged.
        regionManager.Regions[regionName].RemoveAll();
    }

    public void RequestNavigate(string regionName, string? title, string target, NavigationParameters? parameters)
    {
        logger.For().Info("Navigating to {Target} on {Region}", target, regionName);

        try
        {
            // Errors delivered through the callback are only logged. A synchronous exception other
            // than ContainerResolutionException, such as a KeyNotFoundException for a region that
            // was never set up, propagates without being logged here.
            regions[regionName].RequestNavigate(title, target, parameters,
                result =>
                {
                    if (result.Error is not null)
                    {
                        logger.For().Fatal("Failed to navigate to {Target} on {RegionName}", target,
                            regionName);
                        result.Error.LogUnhandledException(logger);
                    }
                });
        }
        catch (ContainerResolutionException e)
        {
            logger.For().Fatal("Failed to navigate to {Target} on {RegionName}", target, regionName);
            e.LogUnhandledException();

            // IT-184019: Handle the case where the target view is not registered.
            //            BaseApplicationService.ShutdownClient() will cause a deadlock.
            throw;
        }
    }

    public void RequestBackTo(string regionName, NavigationJournal journal)
    {
        logger.For().Info("Navigating to {Target} on {Region}", journal.Target, regionName);

        try
        {
            regions[regionName].RequestBackTo(journal, result =>
            {
                if (result.Error is not null)
                {
                    logger.For().Fatal("Failed to navigate to {Target} on {Region}", journal.Target, regionName);
                    result.Error.LogUnhandledException(logger);
                }
            });
        }
        catch (ContainerResolutionException e)
        {
            logger.For().Fatal("Failed to navigate to {Target} on {Region}", journal.Target, regionName);
            e.LogUnhandledException();

            // IT-184019: Handle the case where the target view is not registered.
            //            BaseApplicationService.ShutdownClient() will cause a deadlock.
            throw;
        }
    }

    public void UpdateCurrentJournal(string regionName, NavigationJournal journal)
    {
        if (regions.TryGetValue(regionName, out NavigationRegion? region))
        {
            region.UpdateCurrentJournal(journal);
        }
    }

    /// <summary>
    /// Holds one region's journal. The collection instance is never replaced, because Reset only
    /// clears it, so callers of SetupRegion can keep observing it.
    /// </summary>
    private class NavigationRegion(IRegionManager regionManager, string regionName)
    {
        public ObservableCollection<NavigationJournal> Journal { get; } = [];

        public NavigationRegion Reset()
        {
            Journal.Clear();
            return this;
        }

        public void RequestNavigate(string? title, string target, NavigationParameters? parameters,
            Action<NavigationResult> navigationCallback)
        {
            // A navigation without a title changes the view but adds no breadcrumb.
            if (!string.IsNullOrEmpty(title))
            {
                Journal.Add(new NavigationJournal(title, target, parameters));
            }

            regionManager.RequestNavigate(regionName, target, navigationCallback, parameters);
        }

        public void RequestBackTo(NavigationJournal journal, Action<NavigationResult> navigationCallback)
        {
            // Drops every entry after the chosen one: with A, B and C, going back to B leaves A
            // and B. If the entry is absent, IndexOf returns -1, so Skip(0) covers the whole
            // journal and it is emptied.
            int index = Journal.IndexOf(journal);
            Journal.RemoveMany(Journal.Skip(index + 1));
            regionManager.RequestNavigate(regionName, journal.Target, navigationCallback, journal.Parameters);
        }

        public void UpdateCurrentJournal(NavigationJournal journal)
        {
            // Replaces the last entry. The journal must hold at least one entry, because on an
            // empty journal RemoveAt(-1) throws.
            Journal.RemoveAt(Journal.Count - 1);
            Journal.Add(journal);
        }
    }
}
