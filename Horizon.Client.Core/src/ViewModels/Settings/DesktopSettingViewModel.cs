/*
 * Backs a settings page for one remote desktop entitlement. On navigation it finds the desktop on
 * the server passed in the navigation parameters, loads that desktop's stored session preference
 * and any live session, and exposes protocol, layout, resolution, DPI scaling, monitor, input and
 * USB options for binding. Many setters write straight into the ISessionPreference and, when a
 * session is connected, also push the change to its RemoteContext; resolution and scaling changes
 * also publish Prism events. Group policy values take precedence over stored preferences in
 * several getters and lock the matching controls. PopulateDesktopSettings needs server and
 * CurrentDesktop set first, and OnNavigatedFrom clears the per-desktop state and detaches the
 * display-change handler that OnNavigatedTo attached.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Events;
using Prism.Regions;
using Prism.Services.Dialogs;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.Events;
using Horizon.Client.UI;
using Horizon.Client.Essentials;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Settings;

public partial class DesktopSettingViewModel : NavigationViewModelBase
{
    private readonly IGroupPolicies groupPolicies;
    private readonly IEntitlementItemService entitlementService;
    private readonly IViewsService viewsService;
    private readonly IDialogService dialogService;
    private readonly IWindowManager windowManager;
    private readonly ISessionViewFactory sessionViewFactory;
    private readonly IEventAggregator eventAggregator;
    private readonly ILogger logger;
    private readonly IMonitorService monitorService;
    private readonly IDeviceDisplay deviceDisplay;
    /// <summary>
    /// Built in the constructor from delegates over this view model's own state, so monitor list
    /// building and selection checks read and write MonitorViewModels, the error properties and the
    /// stored monitor indices here.
    /// </summary>
    private readonly MonitorSelectionHandler monitorSelectionHandler;

    /// <summary>
    /// Close token for the advanced-options dialog; a new one is created for each dialog and the
    /// previous one is disposed first.
    /// </summary>
    private DialogCloseToken? contentDialogCloseToken;

    /// <summary>
    /// Backing field that PopulateDesktopSettings assigns directly, bypassing the setter so the
    /// stored preference protocol is not overwritten during loading.
    /// </summary>
    private IRemoteProtocolView? selectedProtocol;
    private IServer? server;
    private ISession? session;
    private IHorizonEntitlement? currentDesktop;
    /// <summary>
    /// Last resolution and scaling that were loaded or applied. The Apply methods compare against
    /// these, so assigning the same value again publishes nothing and writes nothing to the
    /// preference.
    /// </summary>
    private IResolutionView? initialResolution;
    private IDpiScalingView? initialScaling;
    private IDpiScalingView? scaling;

    private ObservableCollection<MonitorViewModel>? monitorViewModels;

    /// <summary>
    /// Backing fields that the USB setters compare against. They are only updated by those setters,
    /// so they may differ from what the getters report when a policy or server preference overrides
    /// them.
    /// </summary>
    private bool autoConnectUsbOnStartup;
    private bool autoConnectUsbOnInsert;

    private bool isResolutionVisible;

    /// <summary>
    /// Changing the list also notifies ProtocolSelectable, which depends on its count.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ProtocolSelectable))]
    private IList<IRemoteProtocolView> supportedProtocols;

    [ObservableProperty]
    private bool hasMonitorSelectionError;

    private bool isResolutionAndScalingVisible;

    private IResolutionView? resolution;

    [ObservableProperty]
    private string monitorSelectionErrorMessage;

    public bool IsResolutionAndScalingVisible
    {
        get => isResolutionAndScalingVisible;
        set => SetProperty(ref isResolutionAndScalingVisible, value);
    }

    // Used for determining the visibility of 'FullResolutionForRetina' option in Settings->Displays
    public bool IsFullResolutionForRetinaDisplayVisible => deviceDisplay.HasRetinaScreen();

    /// <summary>
    /// A null policy value counts as not installed.
    /// </summary>
    public bool UsbInstalled => groupPolicies.UsbRedirInstalled == true;

    /// <summary>
    /// True only when OnNavigatedTo found a live session for this desktop on the server.
    /// </summary>
    public bool DesktopConnected => session is not null;

    // Resolution for desktop session.
    public IList<IResolutionView> Resolutions => entitlementService.Resolutions;

    public IResolutionView? Resolution
    {
        get => resolution;
        set
        {
            // Only a real change applies the resolution; SetProperty returns false when the same
            // item is assigned again.
            if (SetProperty(ref resolution, value))
            {
                ApplyResolutionChange();
                RaisePropertyChanged(nameof(IsAllowDisplayScalingVisible));
            }
        }
    }

    // DPI scaling for desktop session.
    public IList<IDpiScalingView> Scalings => entitlementService.Scalings;

    public IDpiScalingView? Scaling
    {
        get => scaling;
        // Unlike Resolution, the apply step runs on every assignment; ApplyScalingChange itself
        // returns early when the value matches initialScaling.
        set
        {
            SetProperty(ref scaling, value);
            ApplyScalingChange();
        }
    }

    public IList<IMonitor> Monitors => monitorService.AllMonitors;

    public ObservableCollection<MonitorViewModel>? MonitorViewModels
    {
        get => monitorViewModels;
        set => SetProperty(ref monitorViewModels, value);
    }

    /// <summary>
    /// Writes the chosen width and height into the preference, mirrors them onto the entitlement
    /// when the sync policy is on, and publishes RemoteResolutionChangedEvent. For example,
    /// switching from 1280x720 to 1920x1080 stores 1920 and 1080 and publishes one event; choosing
    /// 1920x1080 again then returns at the first check because initialResolution now holds it.
    /// </summary>
    private void ApplyResolutionChange()
    {
        // This early return also covers both being null, which OnNavigatedFrom relies on before
        // DesktopPreference is dereferenced below.
        if (Resolution == initialResolution)
        {
            return;
        }

        DesktopPreference!.ResolutionWidth = Resolution!.Width;
        DesktopPreference.ResolutionHeight = Resolution.Height;
        if (groupPolicies.AllowResolutionDpiSync == true)
        {
            CurrentDesktop!.PreferredRemoteResolution = new HorizonSize(Resolution.Width, Resolution.Height);
        }

        eventAggregator.GetEvent<RemoteResolutionChangedEvent>().Publish(new RemoteResolutionChangedEventArgs()
        {
            Entitlement = CurrentDesktop,
            Width = Resolution.Width,
            Height = Resolution.Height,
        });

        initialResolution = Resolution;
        RaisePropertyChanged(nameof(Resolution));
    }

    /// <summary>
    /// Converts a scaling percentage to DPI relative to the 96 DPI baseline, stores it in the
    /// preference, optionally on the entitlement, and publishes RemoteDpiScalingChangedEvent.
    /// </summary>
    private void ApplyScalingChange()
    {
        if (Scaling == initialScaling)
        {
            return;
        }

        // For example, a Scaling of 150 gives 150 * 96 / 100 = 144, which is cast to int for every
        // consumer below.
        var dpi = Scaling!.Scaling * 96 / 100;
        DesktopPreference!.RemoteSystemDPI = (int)dpi;
        if (groupPolicies.AllowResolutionDpiSync == true)
        {
            currentDesktop!.PreferredRemoteSystemDPI = (int)dpi;
        }

        eventAggregator.GetEvent<RemoteDpiScalingChangedEvent>().Publish(new RemoteDpiScalingChangedEventArgs()
        {
            Entitlement = currentDesktop,
            DPI = (int)dpi,
        });

        initialScaling = Scaling;
        RaisePropertyChanged(nameof(Scaling));
    }

    /// <summary>
    /// Passed to MonitorSelectionHandler as its callback for storing the monitor selection.
    /// </summary>
    private void ApplySelectedMonitorsChange()
    {
        logger.For().Debug("ApplySelectedMonitorsChange started");
        // A non-empty error message means the current selection failed validation, so nothing is
        // stored or announced.
        if (!string.IsNullOrEmpty(MonitorSelectionErrorMessage))
        {
            logger.For().Debug("There was error when the selected monitors are changed.");
            return;
        }

        // Stores the Index of each selected monitor in MonitorViewModels order; for example, three
        // entries with indices 0, 1, 2 where the first and last are selected store [0, 2].
        DesktopPreference!.SelectedMonitors = MonitorViewModels!.Where(m => m.Selected).Select(m => m.Index).ToList();
        entitlementService.NotifyDesktopLayoutChanged(CurrentDesktop!, DesktopPreference);
        logger.For().Debug("ApplySelectedMonitorsChange completed");
    }

    public bool HasUsbDevices => UsbDevices.Any();

    public bool AutoConnectUsbOnStartup
    {
        // Precedence is group policy, then the server's parametric preference, then the desktop
        // preference, then false.
        get
        {
            if (groupPolicies?.AutoConnectUsbOnStartup != null)
            {
                return groupPolicies.AutoConnectUsbOnStartup.Value;
            }

            if (server?.ParametricPreference?.AutoConnectUsbOnStartup != null)
            {
                return server.ParametricPreference.AutoConnectUsbOnStartup.Value;
            }

            return DesktopPreference?.AutoConnectUsbOnStartup ?? false;
        }

        set
        {
            // Compares against the backing field, not the getter, so a value that only a policy or
            // server preference reports still goes through.
            if (autoConnectUsbOnStartup == value)
            {
                return;
            }

            SetProperty(ref autoConnectUsbOnStartup, value);
            DesktopPreference!.AutoConnectUsbOnStartup = value;
            // Without a connected session the change is only stored in the preference.
            if (session?.RemoteContext == null)
            {
                return;
            }

            session.RemoteContext.AutoConnectUsbOnStartup = value;
            // Per-device flags and the device list are pushed only while the custom-list feature
            // is not disabled by policy; the list is sent after every device view has been
            // updated.
            if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList))
            {
                foreach (var usbDevice in UsbDevices)
                {
                    usbDevice.AutoConnectUsbOnStartup = value;
                }

                session.RemoteContext.SetAutoConnectUsbDevicesOnStartup(DesktopPreference.AutoConnectUsbDevicesOnStartup);
            }
        }
    }

    /// <summary>
    /// The checkbox is editable only when no policy value is set.
    /// </summary>
    public bool AutoConnectUsbOnStartupEnabled => groupPolicies?.AutoConnectUsbOnStartup == null;

    public bool AutoConnectUsbOnInsert
    {
        // Same precedence as AutoConnectUsbOnStartup: policy, then server parametric preference,
        // then desktop preference, then false.
        get
        {
            if (groupPolicies?.AutoConnectUsbOnInsert != null)
            {
                return groupPolicies.AutoConnectUsbOnInsert.Value;
            }

            if (server?.ParametricPreference?.AutoConnectUsbOnInsert != null)
            {
                return server.ParametricPreference.AutoConnectUsbOnInsert.Value;
            }

            return DesktopPreference?.AutoConnectUsbOnInsert ?? false;
        }

        set
        {
            // Compared against the backing field, as in AutoConnectUsbOnStartup.
            if (autoConnectUsbOnInsert == value)
            {
                return;
            }

            SetProperty(ref autoConnectUsbOnInsert, value);
            DesktopPreference!.AutoConnectUsbOnInsert = value;
            if (session?.RemoteContext == null)
            {
                return;
            }

            session.RemoteContext.AutoConnectUsbOnInsert = value;
            if (!groupPolicies.IsFeatureDisabled(Features.UsbAutoConnectCustomList))
            {
                foreach (var usbDevice in UsbDevices)
                {
                    usbDevice.AutoConnectUsbOnInsert = value;
                }

                session.RemoteContext.SetAutoConnectUsbDevicesOnInsert(DesktopPreference.AutoConnectUsbDevicesOnInsert);
            }
        }
    }

    /// <summary>
    /// Editable only when the policy leaves the value unset.
    /// </summary>
    public bool AutoConnectUsbOnInsertEnabled => groupPolicies.AutoConnectUsbOnInsert == null;

    [RelayCommand]
    public void NotifyAutoConnectUsbOnStartup(bool isChecked)
    {
        // Only unchecking is forwarded to the property; a checked state changes nothing here.
        if (!isChecked)
        {
            AutoConnectUsbOnStartup = false;
        }
    }

    [RelayCommand]
    public void NotifyAutoConnectUsbOnInsert(bool isChecked)
    {
        if (!isChecked)
        {
            AutoConnectUsbOnInsert = false;
        }
    }

    public IHorizonEntitlement? CurrentDesktop
    {
        get => currentDesktop;
        set
        {
            // A non-null desktop reloads every setting from its preference; null, as set by
            // OnNavigatedFrom, only clears the reference.
            SetProperty(ref currentDesktop, value);
            if (value is not null)
            {
                PopulateDesktopSettings();
            }
        }
    }

    public ISessionPreference? DesktopPreference { get; set; }

    /// <summary>
    /// A null list compares as false, so the picker is selectable only with two or more protocols.
    /// </summary>
    public bool ProtocolSelectable => SupportedProtocols?.Count > 1;

    public IRemoteProtocolView? SelectedProtocol
    {
        get => selectedProtocol;
        set
        {
            // The preference is written and the dependent visibility flags refreshed only for a
            // non-null protocol; clearing the selection leaves the stored protocol as it was.
            SetProperty(ref selectedProtocol, value);
            if (selectedProtocol is not null)
            {
                DesktopPreference!.Protocol = selectedProtocol.Protocol;
                RaisePropertyChanged(nameof(IsSyncToggleKeyVisible));
                RaisePropertyChanged(nameof(IsLocalIMEVisible));
                RaisePropertyChanged(nameof(IsEnableRelativeMouseVisible));
                RaisePropertyChanged(nameof(SyncToggleKeysWarningVisible));
                RaisePropertyChanged(nameof(RelativeMouseWarningVisible));
                RaisePropertyChanged(nameof(IsShowInputSettings));
                RaisePropertyChanged(nameof(IsAllowDisplayScalingVisible));
            }
        }
    }

    /// <summary>
    /// With no preference loaded RememberDesktopLayoutEnabled reports true, so the layout picker is
    /// hidden.
    /// </summary>
    public bool IsDesktopLayoutVisible => !RememberDesktopLayoutEnabled;

    // Desktop layout for desktop session.
    public IList<IDesktopLayoutView>? DesktopLayouts => entitlementService.FullDesktopLayouts;

    /// <summary>
    /// For windowed, multi-monitor and single full-screen layouts the resolution and scaling
    /// pickers are hidden and both reset to the first list entries. Through the property setters, a
    /// reset that differs from the last applied value is stored and published like a user choice.
    /// </summary>
    private void OnDesktopLayoutChanged()
    {
        if (SelectedDesktopLayout.DesktopLayout
            is HorizonDesktopLayout.Windowed
            or HorizonDesktopLayout.MultiMonitor
            or HorizonDesktopLayout.FullscreenSingle)
        {
            IsResolutionAndScalingVisible = false;
            Resolution = Resolutions.FirstOrDefault();
            Scaling = Scalings.FirstOrDefault();
            RaisePropertyChanged(nameof(Resolution));
            RaisePropertyChanged(nameof(Scaling));
        }
        else
        {
            IsResolutionAndScalingVisible = true;
        }

        RaisePropertyChanged(nameof(IsResolutionAndScalingVisible));
        RaisePropertyChanged(nameof(IsAllowDisplayScalingVisible));
    }

    // Fullscreen, Window
    public IDesktopLayoutView? SelectedDesktopLayout
    {
        // The selection is read back from the entitlement service for the current preference
        // rather than kept in a field here.
        get => entitlementService.GetPreferredDesktopLayout(DesktopPreference);
        set
        {
            // Assignments are ignored until a desktop is loaded.
            if (CurrentDesktop != null)
            {
                entitlementService.SetPreferredDesktopLayout(CurrentDesktop, DesktopPreference, value);
                OnDesktopLayoutChanged();
                RaisePropertyChanged(nameof(IsScreenPickerVisible));
            }
        }
    }

    public bool DesktopLayoutEnabled => groupPolicies.DesktopLayout == null;

    // Desktop Group - Preferences->Desktop->Auto-connect to this Desktop
    public bool AutoConectToThisDesktop
    {
        // Reports false when no desktop is loaded; the setter needs a desktop.
        get => CurrentDesktop is not null && CurrentDesktop.IsAutoConnect(server);
        set => CurrentDesktop!.SetAutoConnect(server, value);
    }

    // Enable Desktop Group's Auto-connect when connected to a server that is not in WS1 mode.
    public bool CanAutoConectToThisDesktop => server is not null && !server.IsWs1Mode && CurrentDesktop is not null
        && CurrentDesktop.CanAutoConnect;

    // Desktop Group - Preferences->Desktop->Remember DesktopLayout
    public bool RememberDesktopLayoutEnabled
    {
        // Defaults to true when no preference is loaded.
        get => DesktopPreference?.RememberDesktopLayoutEnabled ?? true;
        set
        {
            DesktopPreference!.RememberDesktopLayoutEnabled = value;
            RaisePropertyChanged(nameof(IsDesktopLayoutVisible));
        }
    }

    // Desktop Group - Preferences -> Desktop -> Allow display scaling
    public bool AllowDisplayScaling
    {
        // Precedence is policy, then preference, then true.
        get => groupPolicies.AllowDisplayScaling ?? DesktopPreference?.AllowDisplayScaling ?? true;
        set
        {
            // Compared against the stored preference, not the getter, because a policy value may
            // override what the getter reports.
            if (DesktopPreference.AllowDisplayScaling != value)
            {
                DesktopPreference.AllowDisplayScaling = value;
                RaisePropertyChanged(nameof(AllowDisplayScaling));
                // Turning scaling off resets the scaling choice to the first list entry.
                if (!value)
                {
                    Scaling = Scalings.FirstOrDefault();
                    RaisePropertyChanged(nameof(Scaling));
                }

                if (session?.RemoteContext != null)
                {
                    session.RemoteContext.AllowDisplayScaling = value;
                }
            }
        }
    }

    // Desktop Group - Preferences->Displays->Use full resolution for retina display
    public bool DesktopUseFullResolution
    {
        // Defaults to false when no preference is loaded.
        get => DesktopPreference?.IsFullResolution ?? false;
        set
        {
            if (DesktopPreference!.IsFullResolution != value)
            {
                DesktopPreference.IsFullResolution = value;
                RaisePropertyChanged(nameof(DesktopUseFullResolution));
                if (session?.RemoteContext != null)
                {
                    session.RemoteContext.SetFullResolutionForRetinaEnabled(value);
                }
            }
        }
    }
    
    // Desktop Group - Preferences->Input Settings->Local IME
    public bool LocalIMEEnabled
    {
        get => DesktopPreference is not null && DesktopPreference.IsLocalIMEEnabled;
        set
        {
            // The preference is written and the session updated only when the value actually
            // changes.
            if (value != DesktopPreference!.IsLocalIMEEnabled)
            {
                DesktopPreference.IsLocalIMEEnabled = value;
                session?.RemoteContext?.SetLocalIMEEnable(value);
            }
        }
    }

    // Horizon.Horizon Global Policy - LocalIMESupport is true
    // SessionProtocol is not EVTETO_BLAST
    public bool IsLocalIMEVisible =>
        groupPolicies.LocalIMESupport == true && SelectedProtocol != null && SelectedProtocol.Protocol != HorizonProtocol.Blast;

    /// <summary>
    /// Editable only when the policy leaves the value unset.
    /// </summary>
    public bool IsAllowDisplayScalingEnabled => groupPolicies.AllowDisplayScaling is null;

    /// <summary>
    /// Not visible if it is EvteTo special protocol (EVTETO_BLAST). Otherwise visible only if SelectedDesktopLayout is Window or a fullscreen layout, or the Resolution width is 0.
    /// </summary>
    public bool IsAllowDisplayScalingVisible
    {
        get
        {
            // Hidden for EVTETO_BLAST. Otherwise shown for window or full-screen layouts, or
            // when the resolution width is 0.
            var visible = SelectedProtocol?.Protocol != HorizonProtocol.Blast;
            // Operator precedence groups the layout pattern and the width test as one
            // or-expression, so a zero-width resolution shows the option under any layout.
            if (visible)
            {
                visible = SelectedDesktopLayout?.DesktopLayout is HorizonDesktopLayout.Windowed
                    or HorizonDesktopLayout.MultiMonitor
                    or HorizonDesktopLayout.FullscreenSingle
                    || Resolution?.Width == 0;
            }

            return visible;
        }
    }

    // Desktop Group - Preferences->Input Settings->Auto-sync of toggle keys when connecting
    public bool AutoSyncToggleKeys
    {
        // A policy value wins; otherwise the option reads as on only when the stored mode is
        // CapsLock, so any other stored mode reads as off.
        get => groupPolicies.AutoSyncToggleKeys ?? (DesktopPreference?.AutoSyncToggleKeysMode == (int)HorizonToggleKeysSyncMode.CapsLock);
        set
        {
            // Ignored while a policy fixes the value; true maps to CapsLock and false to None.
            if (IsAutoSyncToggleKeysEnabled)
            {
                var syncMode = value ? HorizonToggleKeysSyncMode.CapsLock : HorizonToggleKeysSyncMode.None;
                DesktopPreference!.AutoSyncToggleKeysMode = (int)syncMode;
                session?.RemoteContext?.SetAutoSyncToggleKeysMode(syncMode);
                RaisePropertyChanged(nameof(AutoSyncToggleKeys));
                RaisePropertyChanged(nameof(SyncToggleKeysWarningVisible));
            }
        }
    }

    public bool SyncToggleKeysWarningVisible
    {
        get
        {
            if (SelectedProtocol is not null && SelectedProtocol.Protocol == HorizonProtocol.Blast)
            {
                return false;
            }

            // Shown only when sync is on and a connected session reports no support; without a
            // session the comparison with false is not met, so the warning stays hidden.
            return AutoSyncToggleKeys && session?.RemoteContext?.IsSyncToggleKeysSupported == false;
        }
    }

    // Horizon.Horizon Global Policy - SyncToggleKeysSupport is true
    // SessionProtocol is not EVTETO_BLAST
    public bool IsSyncToggleKeyVisible => groupPolicies.SyncToggleKeysSupport == true
        && SelectedProtocol != null
        && SelectedProtocol.Protocol != HorizonProtocol.Blast;

    // Horizon.Horizon Global Policy - AutoSyncToggleKeys is not set
    public bool IsAutoSyncToggleKeysEnabled => groupPolicies.AutoSyncToggleKeys == null;

    // Desktop Group - Preferences->Relative Mouse
    // Not visible if it is EvteTo special protocol, EVTETO_BLAST
    public bool IsEnableRelativeMouseVisible
    {
        get
        {
            if (SelectedProtocol is not null && SelectedProtocol.Protocol == HorizonProtocol.Blast)
            {
                return false;
            }

            // Hidden without a connected session, because only the session can report support.
            return session?.RemoteContext?.IsRelativeMouseSupported == true;
        }
    }

    public bool RelativeMouseEnabled
    {
        get
        {
            // If set by group policy, then use group policy
            if (groupPolicies.EnableRelativeMouse != null)
            {
                // A policy value wins.
                return (bool)groupPolicies.EnableRelativeMouse;
            }

            // Otherwise, use current setting
            return session?.RemoteContext?.RelativeMouseEnabled == true;
        }
        set
        {
            // Ignored while a policy locks the value. The state lives only on the session, so
            // without a session the setter just raises notifications and the getter still reports
            // false.
            if (!IsEnableRelativeMouseLocked)
            {
                if (session?.RemoteContext != null)
                {
                    session.RemoteContext.RelativeMouseEnabled = value;
                }

                RaisePropertyChanged(nameof(RelativeMouseEnabled));
                RaisePropertyChanged(nameof(RelativeMouseWarningVisible));
            }
        }
    }

    public bool RelativeMouseWarningVisible
    {
        get
        {
            // EvteTo special protocol is not support.
            if (SelectedProtocol is not null && SelectedProtocol.Protocol == HorizonProtocol.Blast)
            {
                return false;
            }

            // Warns whenever relative mouse is on and not forced by policy.
            return RelativeMouseEnabled && !IsEnableRelativeMouseLocked ? true : false;
        }
    }

    // Group policy enforcement for Relative mouse is locked.
    public bool IsEnableRelativeMouseLocked => groupPolicies.EnableRelativeMouse.HasValue;

    /// <summary>
    /// The input section is shown when at least one of its three options is.
    /// </summary>
    public bool IsShowInputSettings => IsLocalIMEVisible || IsSyncToggleKeyVisible || IsEnableRelativeMouseVisible;

    /// <summary>
    /// Runs without being awaited by the command; the dialog receives the same Server and Id keys
    /// that OnNavigatedTo reads from its navigation parameters.
    /// </summary>
    private async void ShowAdvancedOptions()
    {
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();
        await dialogService.ShowContentAsync(
            null,
            viewsService.DesktopAdvancedSettingView,
            new DialogParameters
            {
                { "Server", server! },
                { "Id", CurrentDesktop!.Id },
            },
            null,
            null,
            null,
            DialogButton.Primary,
            windowManager.MainWindow,
            closeToken: contentDialogCloseToken);
        // Re-evaluated once the dialog call has returned.
        RaisePropertyChanged(nameof(IsAllowDisplayScalingVisible));
    }

    [RelayCommand]
    private void Advanced()
    {
        ShowAdvancedOptions();
    }

    /// <summary>
    /// Treats CustomizedRemoteResolution as an index into Resolutions; for example, index 2 with
    /// five entries returns the third entry's width and height, while -1 or 5 returns (0, 0).
    /// </summary>
    public (int, int) GetMacResolutionFromKey()
    {
        if (DesktopPreference.CustomizedRemoteResolution >= 0 && DesktopPreference.CustomizedRemoteResolution < Resolutions.Count)
        {
            var item = Resolutions[DesktopPreference.CustomizedRemoteResolution];
            return (item.Width, item.Height);
        }

        return (0, 0);
    }

    /// <summary>
    /// Attached only between OnNavigatedTo and OnNavigatedFrom; the monitor list is rebuilt before
    /// the stored selection is validated against it.
    /// </summary>
    private void OnSystemDisplaySettingsChanged(object? sender, EventArgs args)
    {
        logger.For().Info("System display setting has changed.");
        UpdateMonitors();
        ValidateMonitorSelection();
    }

    /// <summary>
    /// Filled by SetupUsbSettings, which disposes and replaces its entries on each load.
    /// </summary>
    public ObservableCollection<IUsbDeviceSettingView> UsbDevices { get; } = [];

    public DesktopSettingViewModel(IGroupPolicies groupPolicies,
        IEntitlementItemService entitlementService, IViewsService viewsService, 
        IDialogService dialogService,
        IWindowManager windowManager, 
        ISessionViewFactory sessionViewFactory,
        IEventAggregator eventAggregator,
        IMonitorService monitorService,
        ILoggerFactory loggerFactory,
        IDeviceDisplay deviceDisplay)
    {
        this.groupPolicies = groupPolicies;
        this.entitlementService = entitlementService;
        this.viewsService = viewsService;
        this.dialogService = dialogService;
        this.windowManager = windowManager;
        this.sessionViewFactory = sessionViewFactory;
        this.eventAggregator = eventAggregator;
        this.monitorService = monitorService;
        logger = loggerFactory.GetLogger<DesktopSettingViewModel>();
        this.deviceDisplay = deviceDisplay;
        // The delegates give the handler read access to the stored monitor indices (empty when no
        // preference is loaded), read and replace access to MonitorViewModels, setters for the
        // error message and flag, and ApplySelectedMonitorsChange as its store callback.
        monitorSelectionHandler = new MonitorSelectionHandler(
            monitorService,
            logger,
            () => DesktopPreference?.SelectedMonitors ?? Enumerable.Empty<int>(),
            () => MonitorViewModels,
            vms => MonitorViewModels = vms,
            errorMessage => MonitorSelectionErrorMessage = errorMessage,
            hasError => HasMonitorSelectionError = hasError,
            ApplySelectedMonitorsChange);
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // Paired with the unsubscription in OnNavigatedFrom so a closed page stops reacting to
        // display changes.
        monitorService.DisplayChanged += OnSystemDisplaySettingsChanged;
        server = navigationContext.Parameters.GetValue<IServer>("Server");
        var desktopId = navigationContext.Parameters.GetValue<string>("Id");

        var desktops = server?.GetEntitlements().Where(item => item.IsDesktop).ToList();
        // Falls back to the server's first desktop when the requested Id is not among them.
        // Assigning a non-null desktop already populates the settings once, before the session
        // below is known.
        CurrentDesktop = desktops?.FirstOrDefault(desktop => desktop.Id == desktopId)
            ?? desktops?.FirstOrDefault();
        if (server == null || CurrentDesktop == null)
        {
            logger.For().Warn("Unable to get the desktop info.");
            return;
        }

        // Looked up by the resolved desktop's Id, which may differ from desktopId after the
        // fallback.
        session = server?.LookupSession(CurrentDesktop.Id);
        RaisePropertyChanged(nameof(IsScreenPickerVisible));
        if (session != null)
        {
            logger.For().Debug("Session exists for desktop '{id}'. Fullscreen Selected option hidden.", desktopId);
        }
        else
        {
            logger.For().Debug("No session connected for desktop '{id}'.", desktopId);
        }

        // Populating again now that the session is known fills the session-dependent parts, such
        // as the USB device list.
        PopulateDesktopSettings();
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        monitorService.DisplayChanged -= OnSystemDisplaySettingsChanged;
        server = null;
        CurrentDesktop = null;
        session = null;
        SelectedProtocol = null;
        SupportedProtocols = null!;
        MonitorViewModels = null!;
        // The initial values are cleared before Scaling and Resolution are set to null, so both
        // Apply methods hit their equality check and return without publishing events or touching
        // the preference, which is null by the time Resolution is cleared.
        initialResolution = null;
        initialScaling = null;
        Scaling = null;
        DesktopPreference = null;
        Resolution = null;
        MonitorSelectionErrorMessage = string.Empty;
    }

    /// <summary>
    /// Loads the two USB auto-connect flags from the preference and rebuilds the per-device views
    /// from the connected session.
    /// </summary>
    private void SetupUsbSettings()
    {
        if (!UsbInstalled)
        {
            logger.For().Debug("The USB feature is not installed.");
            return;
        }

        AutoConnectUsbOnStartup = DesktopPreference!.AutoConnectUsbOnStartup;
        AutoConnectUsbOnInsert = DesktopPreference.AutoConnectUsbOnInsert;
        // Existing views are disposed when they implement IDisposable before the list is cleared.
        foreach (var item in UsbDevices)
        {
            (item as IDisposable)?.Dispose();
        }

        UsbDevices.Clear();
        // Without a session, the device list stays empty.
        if (session != null)
        {
            foreach (var device in session.RemoteContext.EnumerateUsbDevices())
            {
                var usbDeviceSettingView = sessionViewFactory.CreateUsbDeviceSettingView(device, session);
                UsbDevices.Add(usbDeviceSettingView);
            }
        }

        RaisePropertyChanged(nameof(HasUsbDevices));
        RaisePropertyChanged(nameof(DesktopConnected));
    }

    public bool IsScreenPickerVisible
    {
        get
        {
            // Shown for the multi-monitor layout while at least one monitor is reported.
            return SelectedDesktopLayout?.DesktopLayout == HorizonDesktopLayout.MultiMonitor &&
                   Monitors.Count >= 1;
        }
    }

    /// <summary>
    /// The handler replaces MonitorViewModels through its delegate; the notifications that follow
    /// refresh the bindings that depend on the monitor list.
    /// </summary>
    private void UpdateMonitors()
    {
        monitorSelectionHandler.UpdateMonitors();
        RaisePropertyChanged(nameof(Monitors));
        RaisePropertyChanged(nameof(IsScreenPickerVisible));
        RaisePropertyChanged(nameof(MonitorViewModels));
    }

    private void ValidateMonitorSelection()
    {
        monitorSelectionHandler.ValidateMonitorSelection();
    }

    /// <summary>
    /// Needs server and CurrentDesktop set. It reloads the preference for the desktop, then USB
    /// options, protocol, resolution, scaling, monitors and layout in that order, and finally
    /// raises change notifications for every bound setting.
    /// </summary>
    private void PopulateDesktopSettings()
    {
        DesktopPreference = server!.ServerPreference.GetDesktop(CurrentDesktop!.Id);
        SetupUsbSettings();
        RaisePropertyChanged(nameof(AutoConectToThisDesktop));
        RaisePropertyChanged(nameof(CanAutoConectToThisDesktop));
        RaisePropertyChanged(nameof(SelectedDesktopLayout));
        // The protocol is saved and restored around replacing the list, so any selection change
        // raised by the new list cannot leave a different protocol in the preference.
        var protocol = DesktopPreference.Protocol;
        SupportedProtocols = entitlementService.CreateRemoteProtocolViews(CurrentDesktop.SupportedProtocols).ToList();
        DesktopPreference.Protocol = protocol;

        // A single protocol is taken as is; otherwise the desktop's preferred protocol, then the
        // stored one, then the first entry is chosen. An empty list makes ElementAt(0) throw.
        selectedProtocol = SupportedProtocols.Count == 1
            ? SupportedProtocols[0]
            : (SupportedProtocols.FirstOrDefault(p => p.Protocol == CurrentDesktop.PreferredProtocol)
            ?? SupportedProtocols.FirstOrDefault(p => p.Protocol == DesktopPreference.Protocol)
            ?? SupportedProtocols.ElementAt(0));

        // With the sync policy on, the entitlement's preferred resolution and DPI are the source;
        // otherwise the stored preference is. Either way a value with no match falls back to the
        // first list entry, and an empty list makes First() throw.
        if (groupPolicies.AllowResolutionDpiSync == true)
        {
            initialResolution = Resolutions.FirstOrDefault(r =>
                r.Width == CurrentDesktop.PreferredRemoteResolution.Width &&
                r.Height == CurrentDesktop.PreferredRemoteResolution.Height) ?? Resolutions.First();
            initialScaling = Scalings.FirstOrDefault(s =>
                s.Scaling * 96 / 100 == CurrentDesktop.PreferredRemoteSystemDPI) ?? Scalings.First();
        }
        else
        {
            initialResolution = Resolutions.FirstOrDefault(r =>
                r.Width == DesktopPreference.ResolutionWidth &&
                r.Height == DesktopPreference.ResolutionHeight) ?? Resolutions.First();
            initialScaling = Scalings.FirstOrDefault(s =>
                s.Scaling * 96 / 100 == DesktopPreference.RemoteSystemDPI) ?? Scalings.First();
        }

        // The properties now equal the initial values, so the Apply methods return early and
        // loading publishes no change events.
        Resolution = initialResolution;
        Scaling = initialScaling;
        UpdateMonitors();
        ValidateMonitorSelection();
        // Runs after the initial values are set, so the windowed and full-screen layouts can still
        // reset resolution and scaling to the first list entries.
        OnDesktopLayoutChanged();
        RaisePropertyChanged(nameof(MonitorViewModels));
        RaisePropertyChanged(nameof(Resolution));
        RaisePropertyChanged(nameof(Scaling));
        RaisePropertyChanged(nameof(SelectedProtocol));
        RaisePropertyChanged(nameof(RememberDesktopLayoutEnabled));
        RaisePropertyChanged(nameof(IsDesktopLayoutVisible));
        RaisePropertyChanged(nameof(LocalIMEEnabled));
        RaisePropertyChanged(nameof(AutoSyncToggleKeys));
        RaisePropertyChanged(nameof(RelativeMouseEnabled));
        RaisePropertyChanged(nameof(AllowDisplayScaling));
        RaisePropertyChanged(nameof(IsAllowDisplayScalingVisible));
        RaisePropertyChanged(nameof(DesktopUseFullResolution));
        RaisePropertyChanged(nameof(IsFullResolutionForRetinaDisplayVisible));

        RaisePropertyChanged(nameof(SelectedDesktopLayout));
        RaisePropertyChanged(nameof(IsResolutionAndScalingVisible));
        RaisePropertyChanged(nameof(AutoConnectUsbOnInsert));
        RaisePropertyChanged(nameof(AutoConnectUsbOnStartup));
    }
}
