/*
 * Caches the monitor list read from the device display and answers index lookups and multi-monitor
 * selection checks against that cache. The first read of AllMonitors fills the cache and
 * subscribes to the display's change event. A change clears the cache, drops the subscription and
 * raises DisplayChanged, so the next read fetches fresh monitors and subscribes again. Primary,
 * VirtualScreen, At and the validation methods all read through AllMonitors, so they share one
 * snapshot until a change arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Avalonia;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Services;

/// <summary>
/// Provides read-only operations on a collection of monitors if any.
/// </summary>
public class MonitorService(ILoggerFactory loggerFactory, IDeviceDisplay deviceDisplay) : IMonitorService
{
    /// <summary>
    /// Maximum number of monitors to allow
    /// </summary>
    private const uint MULTIMON_MAX_COUNT = 6;

    private readonly ILogger logger = loggerFactory.GetLogger<MonitorService>();
    private readonly IDeviceDisplay deviceDisplay = deviceDisplay;

    /// <summary>
    /// Null means either never read or cleared by a display change; only OnDisplaySettingsChanging
    /// resets it.
    /// </summary>
    private IMonitor[]? allMonitors;

    private void OnDisplaySettingsChanging(object? sender, EventArgs e)
    {
        logger.For().Info("The system display settings have been changed.");

        // Unsubscribing here pairs with the subscribe in AllMonitors, so each filled snapshot has
        // exactly one handler attached rather than gaining another on every refill.
        deviceDisplay.DisplayChanged -= OnDisplaySettingsChanging;
        allMonitors = null;
        DisplayChanged?.Invoke(this, EventArgs.Empty);
    }

    public virtual IMonitor[] AllMonitors
    {
        get
        {
            if (allMonitors is null)
            {
                allMonitors = deviceDisplay.AllMonitors;
                deviceDisplay.DisplayChanged += OnDisplaySettingsChanging;
            }

            return allMonitors;
        }
    }

    public IMonitor Primary => AllMonitors.First(m => m.IsPrimary);

    public Rect VirtualScreen => AllMonitors.GetBounds();

    public event EventHandler? DisplayChanged;

    #region Multi-Monitor

    public int MonitorCount => AllMonitors.Length;

    public IMonitor? At(int index)
    {
        if (index >= 0 && index < MonitorCount)
        {
            return AllMonitors[index];
        }

        return null;
    }

    public IMonitor AtOrPrimary(int index)
    {
        return At(index) ?? Primary;
    }

    /// <summary>
    /// Copies indices in input order and stops at the first index At rejects, leaving an empty list
    /// and false. On success the list is sorted ascending: with three monitors, [2, 0] gives [0, 2]
    /// and true, while [0, 5] gives an empty list and false.
    /// </summary>
    public bool ValidateMonitors(IList<int> monitors, out IList<int> validatedMonitors)
    {
        validatedMonitors = [];
        foreach (int i in monitors)
        {
            if (At(i) is null)
            {
                validatedMonitors.Clear();
                return false;
            }

            validatedMonitors.Add(i);
        }

        validatedMonitors = validatedMonitors.OrderBy(i => i).ToList();

        return true;
    }

    public bool IsValidateMonitors(IList<int>? monitors, out string message)
    {
        message = string.Empty;

        // An out-of-range index returns false with the message still empty; otherwise the indices
        // become monitor objects and the private overload decides.
        if (monitors is not null && monitors.Any(s => At(s) is null))
        {
            return false;
        }

        return ValidateMonitors(
            AllMonitors.ToList(),
            monitors?.Select(At).ToList(),
            out message);
    }

    /// <summary>
    /// A list that passes is returned as given, not sorted. A null or rejected list falls back to a
    /// one-element list holding the primary monitor's index.
    /// </summary>
    public IList<int> ValidateMonitors(IList<int>? monitors)
    {
        if (monitors is not null && IsValidateMonitors(monitors, out string message))
        {
            return monitors;
        }

        if (Primary is not null)
        {
            return [Primary.Index];
        }

        return [];
    }

    private bool ValidateMonitors(List<IMonitor> allMonitors, List<IMonitor>? selectedMonitors, out string message)
    {
        message = string.Empty;

        // With a single monitor attached, every request is rejected, even a null or one-monitor
        // selection.
        if (allMonitors.Count == 1)
        {
            message = Assets.Resources.SingleScreenOnly_Text;
            return false;
        }

        // A null, empty or one-monitor selection skips the count and adjacency checks. For
        // example, seven selected monitors exceed the cap of six.
        if (selectedMonitors?.Count > 1)
        {
            if (selectedMonitors.Count > MULTIMON_MAX_COUNT)
            {
                message = Assets.Resources.MultiMonSelectionErrorExceedMaxCount_Text;
                return false;
            }

            if (!CheckAdjacent(allMonitors, selectedMonitors))
            {
                message = Assets.Resources.MultiMonSelectionErrorAdjacent_Text;
                return false;
            }
        }

        return true;
    }

    private bool CheckAdjacent(List<IMonitor> allMonitors, List<IMonitor> selectedMonitors)
    {
        // Each selected monitor must have at least one selected monitor for which IsNeighbor
        // returns true.
        var result = selectedMonitors.All(monitor => selectedMonitors.Any(s => monitor.IsNeighbor(s)));
        return result;
    }

    #endregion
}
