/*
 * Backs a dialog that edits one desktop's display preferences: fullscreen display mode, remote
 * resolution, DPI scaling and the set of monitors to use. On opening, it finds the desktop among
 * the server's entitlements, takes a snapshot of the stored values as "initial" fields, and copies
 * them into bindable properties. Every setter then asks the save command to re-check
 * SettingsChanged. Saving compares each value with its snapshot, writes back only what changed,
 * and publishes events or notifies the entitlement service. The system display-change handler is
 * attached on open and detached when Cancel or Save closes the dialog.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;

using Avalonia.Threading;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;

using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.UI;

using Microsoft.Extensions.Logging;

using Prism.Events;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.ViewModels.Settings;

public partial class DesktopAdvancedSettingViewModel(
    IEventAggregator eventAggregator,
    IMonitorService monitorService,
    IGroupPolicies groupPolicies,
    IEntitlementItemService entitlementService,
    ILoggerFactory loggerFactory
) : ViewModelBase, IDialogAware 
{
    #region Members

    private readonly IMonitorService monitorService = monitorService;
    private readonly IGroupPolicies groupPolicies = groupPolicies;
    private readonly IEventAggregator eventAggregator = eventAggregator;
    private readonly IEntitlementItemService entitlementService = entitlementService;
    private readonly ILogger logger = loggerFactory.GetLogger<DesktopAdvancedSettingViewModel>();

    /// <summary>
    /// Working values bound to the view; SettingsChanged and the Apply methods compare each one
    /// with its initial counterpart below.
    /// </summary>
    private IServer server;
    private IHorizonEntitlement currentDesktop;
    private ObservableCollection<IMonitor> selectedMonitors = null;
    private FullscreenDisplayMode displayMode;
    private IResolutionView resolution;
    private IDpiScalingView scaling;

    /// <summary>
    /// Snapshot filled by PopulateDesktopSettings and UpdateMonitors; it is replaced again whenever
    /// the system display settings change.
    /// </summary>
    private ObservableCollection<IMonitor> initialSelectedMonitors;
    private FullscreenDisplayMode initialDisplayMode;
    private IResolutionView initialResolution;
    private IDpiScalingView initialScaling;

    [ObservableProperty]
    private string monitorSelectionErrorMessage;

    [ObservableProperty]
    private bool hasMonitorSelectionError;

    /// <summary>
    /// Per-desktop preference record loaded in PopulateDesktopSettings; the Apply methods write
    /// straight into it.
    /// </summary>
    private ISessionPreference DesktopPreference { get; set; }

    #endregion

    #region Monitors Management

    /// <summary>
    /// Read live from the monitor service, so UpdateMonitors raises its change notification after a
    /// display change to make the view re-read it.
    /// </summary>
    public IList<IMonitor> Monitors => monitorService.AllMonitors;

    private void OnSystemDisplaySettingsChanged(object sender, EventArgs args)
    {
        logger.For().Info("System display setting has changed.");
        UpdateMonitors();
    }

    /// <summary>
    /// Computed with no backing field, so the DisplayMode setter and UpdateMonitors raise its
    /// notification by hand.
    /// </summary>
    public bool IsScreenPickerVisible => 
        DisplayMode == FullscreenDisplayMode.Selected && Monitors.Count >= 1;

    public ObservableCollection<IMonitor> SelectedMonitors
    {
        get => selectedMonitors;
        set
        {
            // The handler is detached before Clear, so emptying the old collection does not
            // trigger validation; the old instance is left empty.
            if (selectedMonitors != null)
            {
                selectedMonitors.CollectionChanged -= OnSelectedMonitorChanged;
                selectedMonitors.Clear();
            }
            SetProperty(ref selectedMonitors, value);
            if (selectedMonitors != null)
            {
                selectedMonitors.CollectionChanged += OnSelectedMonitorChanged;
            }
            // Replacing the whole collection can change the set comparison in SettingsChanged, so
            // the save command re-checks.
            SaveAdvancedDesktopSettingsCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Sends the selected indexes to the monitor service; its message is kept as well as the flag,
    /// because ApplySelectedMonitorsChange skips saving monitors whenever the message is non-empty.
    /// </summary>
    private void ValidateMonitorSelection()
    {
        bool isValid = monitorService.IsValidateMonitors(
            [.. SelectedMonitors.Select(s => s.Index)],
            out var message
        );
        MonitorSelectionErrorMessage = message;
        HasMonitorSelectionError = !isValid;
    }

    /// <summary>
    /// Runs on each add or remove in the bound collection, so the error text and the save button
    /// follow every pick.
    /// </summary>
    private void OnSelectedMonitorChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
        ValidateMonitorSelection();
        SaveAdvancedDesktopSettingsCommand.NotifyCanExecuteChanged();
    }

    public FullscreenDisplayMode DisplayMode
    {
        get => displayMode;
        set
        {
            SetProperty(ref displayMode, value);
            RaisePropertyChanged(nameof(IsScreenPickerVisible));
            SaveAdvancedDesktopSettingsCommand.NotifyCanExecuteChanged();
        }
    }

    #endregion

    #region Resolution & Scaling

    public IList<IResolutionView> Resolutions => entitlementService.Resolutions;

    public IResolutionView Resolution
    {
        get => resolution;
        set
        {
            SetProperty(ref resolution, value);
            SaveAdvancedDesktopSettingsCommand.NotifyCanExecuteChanged();
        }
    }

    public IList<IDpiScalingView> Scalings => entitlementService.Scalings;

    public IDpiScalingView Scaling
    {
        get => scaling;
        set
        {
            SetProperty(ref scaling, value);
            SaveAdvancedDesktopSettingsCommand.NotifyCanExecuteChanged();
        }
    }

    /// <summary>
    /// Treats CustomizedRemoteResolution as an index into Resolutions: with 5 entries, a value of 2
    /// returns the third entry's size, while -1 or 5 returns (0, 0).
    /// </summary>
    public (int Width, int Height) GetMacResolutionFromKey()
    {
        if (DesktopPreference.CustomizedRemoteResolution >= 0 && 
            DesktopPreference.CustomizedRemoteResolution < Resolutions.Count)
        {
            var res = Resolutions[DesktopPreference.CustomizedRemoteResolution];
            return (res.Width, res.Height);
        }
        return (0, 0);
    }

    #endregion

    #region Dialog Interface

    [RelayCommand]
    public void Cancel() => CloseContentDialog();

    /// <summary>
    /// Shared by Cancel and Save, so the display handler is detached on both paths before
    /// RequestClose reports DialogResult.None.
    /// </summary>
    private void CloseContentDialog()
    {
        monitorService.DisplayChanged -= OnSystemDisplaySettingsChanged;
        RequestClose?.Invoke(DialogResult.None);
    }

    /// <summary>
    /// Monitors are compared as sets of indexes, so order and duplicates are ignored: an initial
    /// {1,2} and a selection [2,1] count as unchanged. If either collection is null, monitors count
    /// as unchanged. The other three values use != on interface types, which is a reference
    /// comparison.
    /// </summary>
    public bool SettingsChanged()
    {
        bool monitorChanged = false;

        if (selectedMonitors != null && initialSelectedMonitors != null)
        {
            var selectedSet = new HashSet<int>(selectedMonitors.Select(m => m.Index));
            var initialSet = new HashSet<int>(initialSelectedMonitors.Select(m => m.Index));

            monitorChanged = !selectedSet.SetEquals(initialSet);
        }

        return displayMode != initialDisplayMode
            || resolution != initialResolution
            || scaling != initialScaling
            || monitorChanged;
    }

    /// <summary>
    /// Runs after opening on the UI thread and rebuilds the selection from fresh monitorService.At
    /// lookups; indexes that no longer resolve are dropped.
    /// </summary>
    public void ForceSelectionRefresh()
    {
        // Indexes must be captured before the next line, because the SelectedMonitors setter
        // clears the old collection.
        var index = new HashSet<int>(selectedMonitors.Select(m => m.Index));
        SelectedMonitors = [];

        var reconstructed = new ObservableCollection<IMonitor>();
        foreach (var i in index)
        {
            var monitor = monitorService.At(i);
            if (monitor != null) 
            {
                reconstructed.Add(monitor);
            }
        }

        SelectedMonitors = reconstructed;
        RaisePropertyChanged(nameof(SelectedMonitors));
    }

    /// <summary>
    /// Bound to SettingsChanged, which every setter re-queries through NotifyCanExecuteChanged.
    /// </summary>
    [RelayCommand(CanExecute = nameof(SettingsChanged))]
    public void SaveAdvancedDesktopSettings()
    {
        // Each step checks its own snapshot and returns early if unchanged; the dialog closes even
        // when the monitor step is skipped because of a validation error.
        ApplyDisplayModeChange();
        ApplyResolutionChange();
        ApplyScalingChange();
        ApplySelectedMonitorsChange();
        CloseContentDialog();
    }

    private void ApplyDisplayModeChange()
    {
        if (displayMode == initialDisplayMode)
        {
            return;
        }

        DesktopPreference.DisplayMode = displayMode;
    }

    private void ApplyResolutionChange()
    {
        if (resolution == initialResolution)
        {
            return;
        }

        DesktopPreference.ResolutionWidth = resolution.Width;
        DesktopPreference.ResolutionHeight = resolution.Height;
        // The preference always receives the resolution, but the entitlement's preferred
        // resolution is updated only when the policy value equals true; the event is published in
        // both cases.
        bool allowResolutionDpiSync = groupPolicies.AllowResolutionDpiSync == true;
        if (allowResolutionDpiSync)
        {
            currentDesktop.PreferredRemoteResolution = new HorizonSize(resolution.Width, resolution.Height);
        }

        eventAggregator.GetEvent<RemoteResolutionChangedEvent>().Publish(new RemoteResolutionChangedEventArgs
        {
            Entitlement = currentDesktop,
            Width = resolution.Width,
            Height = resolution.Height,
        });
    }

    private void ApplyScalingChange()
    {
        if (scaling == initialScaling)
        {
            return;
        }

        // Converts a percentage to DPI on a 96 baseline with integer division: 125 gives 120, 150
        // gives 144, and 110 gives 105 (105.6 truncated). PopulateDesktopSettings uses the same
        // formula to match a stored DPI back to a list entry.
        int _scaling = scaling.Scaling * 96 / 100;
        DesktopPreference.RemoteSystemDPI = _scaling;
        var allowResolutionDpiSync = groupPolicies.AllowResolutionDpiSync == true;
        if (allowResolutionDpiSync)
        {
            currentDesktop.PreferredRemoteSystemDPI = _scaling;
        }

        eventAggregator.GetEvent<RemoteDpiScalingChangedEvent>().Publish(new RemoteDpiScalingChangedEventArgs
        {
            Entitlement = currentDesktop,
            DPI = _scaling,
        });
    }

    private void ApplySelectedMonitorsChange()
    {
        // Unlike SettingsChanged, this compares monitor objects with Except instead of indexes,
        // and checks counts separately.
        var countChanged = selectedMonitors?.Count != initialSelectedMonitors.Count;
        var indexChanged = selectedMonitors.Except(initialSelectedMonitors).Any()
            || initialSelectedMonitors.Except(selectedMonitors).Any();

        if (!countChanged && !indexChanged)
        {
            return;
        }
        // Any validation message blocks writing the monitor list, leaving the stored selection
        // unchanged.
        if (!string.IsNullOrEmpty(MonitorSelectionErrorMessage))
        {
            logger.For().Debug("There was error when the selected monitors are changed.");
            return;
        }

        // Indexes are stored in the current selection order before the entitlement service is told
        // the layout changed.
        DesktopPreference.SelectedMonitors = [.. selectedMonitors.Select(m => m.Index)];
        entitlementService.NotifyDesktopLayoutChanged(currentDesktop, DesktopPreference);
    }

    #endregion

    #region IDialogAware Methods

    public event Action<DialogResult> RequestClose;

    public bool CanCloseDialog() => true;

    public void OnDialogClosed(DialogResult result) { }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        // The subscription is made before the desktop lookup, so it is already attached if the
        // lookup fails and returns early.
        monitorService.DisplayChanged += OnSystemDisplaySettingsChanged;

        server = parameters.GetValue<IServer>("Server");
        var desktopId = parameters.GetValue<string>("Id");
        // Falls back to the first desktop entitlement when none matches the Id; the
        // null-conditional chain makes a missing server end in the error log.
        var currentDesktops = server?.GetEntitlements()?.Where(item => item.IsDesktop)?.ToList();
        var currentDesktopOrFirst = currentDesktops?.FirstOrDefault(desktop => desktop.Id == desktopId)
            ?? currentDesktops?.FirstOrDefault();
        if (currentDesktopOrFirst is null)
        {
            logger.For().Error("The desktop with {id} is unexpectedly null.", desktopId);
            return;
        }

        currentDesktop = currentDesktopOrFirst;
        PopulateDesktopSettings();

        // ContinueWith runs off the UI thread, so the refresh is posted to the Avalonia dispatcher
        // about 100 ms after opening.
        Task.Delay(100).ContinueWith(_ => Dispatcher.UIThread.Post(ForceSelectionRefresh));
    }

    #endregion

    #region Monitor Initialization

    private void PopulateDesktopSettings()
    {
        DesktopPreference = server.ServerPreference.GetDesktop(currentDesktop.Id);

        initialDisplayMode = DesktopPreference.DisplayMode;
        var allowResolutionDpiSync = groupPolicies.AllowResolutionDpiSync == true;
        // The policy picks the source of the initial values: the entitlement's preferred values,
        // or the stored preference. If nothing matches, the first list entry is used; First throws
        // on an empty list. A stored DPI of 144 matches the 150% entry.
        if (allowResolutionDpiSync)
        {
            initialResolution = Resolutions.FirstOrDefault(r =>
                r.Width == currentDesktop.PreferredRemoteResolution.Width
                && r.Height == currentDesktop.PreferredRemoteResolution.Height
            ) ?? Resolutions.First();

            initialScaling = Scalings.FirstOrDefault(s =>
                s.Scaling * 96 / 100 == currentDesktop.PreferredRemoteSystemDPI
            ) ?? Scalings.First();
        }
        else
        {
            initialResolution = Resolutions.FirstOrDefault(r =>
                r.Width == DesktopPreference.ResolutionWidth
                && r.Height == DesktopPreference.ResolutionHeight
            ) ?? Resolutions.First();

            initialScaling = Scalings.FirstOrDefault(s =>
                s.Scaling * 96 / 100 == DesktopPreference.RemoteSystemDPI
            ) ?? Scalings.First();
        }

        // Going through the setters fires notifications and re-checks the save command; at this
        // point the values equal their snapshots.
        DisplayMode = initialDisplayMode;
        Resolution = initialResolution;
        Scaling = initialScaling;
        // Raised explicitly so the view re-reads these whether or not SetProperty reported a
        // change.
        RaisePropertyChanged(nameof(Resolution));
        RaisePropertyChanged(nameof(Scaling));

        UpdateMonitors();
        ValidateMonitorSelection();
    }

    /// <summary>
    /// Also runs on every system display change. It resets both the selection and its snapshot from
    /// the stored preference, so unsaved monitor picks are discarded. With double division, a zero
    /// monitor height logs an infinite or NaN ratio rather than throwing.
    /// </summary>
    private void UpdateMonitors()
    {
        // Replacing with an empty collection detaches the handler from the previous selection and
        // clears it.
        SelectedMonitors = [];

        foreach (var monitor in monitorService.AllMonitors)
        {
            logger.For().Debug("Monitor {index}: X={x}, Y={y}, Width={width}, Height={height}, AspectRatio={aspectRatio:F2}",
                monitor.Index, monitor.Bounds.X, monitor.Bounds.Y,
                monitor.Bounds.Width, monitor.Bounds.Height,
                (double)monitor.Bounds.Width / monitor.Bounds.Height);
        }

        ObservableCollection<IMonitor> populateMonitors = [];
        // Stored indexes that monitorService.At cannot resolve are skipped.
        foreach (var i in DesktopPreference.SelectedMonitors.OrEmpty())
        {
            var monitor = monitorService.At(i);
            if (monitor != null)
            {
                populateMonitors.Add(monitor);
            }
        }

        logger.For().Info("Selected monitors for desktop {id}: {monitors}", DesktopPreference.Id, string.Join(", ", populateMonitors.Select(m => m.Index)));
        // Built as a separate copy, because a later SelectedMonitors assignment clears
        // populateMonitors and would otherwise empty the snapshot.
        initialSelectedMonitors = new ObservableCollection<IMonitor>(populateMonitors);
        RaisePropertyChanged(nameof(Monitors));
        RaisePropertyChanged(nameof(IsScreenPickerVisible));

        SelectedMonitors = populateMonitors;
        RaisePropertyChanged(nameof(SelectedMonitors));
    }

    #endregion
}
