/*
 * Settings page view model that shows the monitors and saves the indices of the selected ones to
 * AppSelectedMonitors. The selection logic is in MonitorSelectionHandler, which gets delegates to
 * read the saved selection, read and replace the monitor list, and set the error message and flag,
 * plus a callback that applies a change. While the page is shown, it rebuilds and revalidates the
 * list on every display change.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// The monitors published applications open on, saved for all applications.
/// </summary>
public partial class ApplicationDisplaySettingViewModel : NavigationViewModelBase
{
    private readonly IPreference preference;
    private readonly IMonitorService monitorService;
    private readonly ILogger logger;
    private readonly MonitorSelectionHandler monitorSelectionHandler;

    [ObservableProperty]
    private ObservableCollection<MonitorViewModel>? monitorViewModels;

    [ObservableProperty]
    private bool hasMonitorSelectionError;

    [ObservableProperty]
    private string? monitorSelectionErrorMessage;

    public ApplicationDisplaySettingViewModel(IPreference preference, IMonitorService monitorService, ILoggerFactory loggerFactory)
    {
        this.preference = preference;
        this.monitorService = monitorService;
        logger = loggerFactory.GetLogger<ApplicationDisplaySettingViewModel>();
        // The handler reads and writes this view model's properties only through these delegates,
        // so every update raises the usual property-change notifications.
        monitorSelectionHandler = new MonitorSelectionHandler(
            monitorService,
            logger,
            () => preference.AppSelectedMonitors,
            () => MonitorViewModels,
            vms => MonitorViewModels = vms,
            errorMessage => MonitorSelectionErrorMessage = errorMessage,
            hasError => HasMonitorSelectionError = hasError,
            ApplySelectedMonitorsChange);
    }

    private void ApplySelectedMonitorsChange()
    {
        // While an error message is set, the preference is not written and keeps the last valid
        // selection.
        if (!string.IsNullOrEmpty(MonitorSelectionErrorMessage))
        {
            logger.For().Debug("There was error when the selected monitors are changed.");
            return;
        }

        // Saves the Index values of the selected monitors, in list order. The handler must have
        // built MonitorViewModels before this runs.
        preference.AppSelectedMonitors = MonitorViewModels!.Where(m => m.Selected).Select(m => m.Index).ToList();
    }

    private void OnSystemDisplaySettingsChanged(object? sender, EventArgs args)
    {
        // The list is rebuilt first, so that validation checks the monitors that exist now.
        monitorSelectionHandler.UpdateMonitors();
        monitorSelectionHandler.ValidateMonitorSelection();
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // Unsubscribed in OnNavigatedFrom.
        monitorService.DisplayChanged += OnSystemDisplaySettingsChanged;
        // Runs once right away, so the list matches the current displays before any change event
        // arrives.
        OnSystemDisplaySettingsChanged(this, EventArgs.Empty);
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        monitorService.DisplayChanged -= OnSystemDisplaySettingsChanged;
    }
}
