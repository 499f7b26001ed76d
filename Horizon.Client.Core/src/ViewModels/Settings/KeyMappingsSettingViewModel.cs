using System.Collections.ObjectModel;
using Avalonia.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
///     Parent ViewModel for Key Mappings settings. Manages sub-navigation between
///     Keyboard, Mouse Keys, and Horizon Shortcuts sections.
/// </summary>
public partial class KeyMappingsSettingViewModel : NavigationViewModelBase
{
    private readonly IGroupPolicies groupPolicies;
    private readonly ILogger logger;
    private readonly INavigationService navigationService;
    private readonly IViewsService viewsService;
    private readonly IKeyMappingService keyMappingService;
    private readonly IDialogService dialogService;
    private readonly ILoggerService loggerService;
    private readonly IEventAggregator eventAggregator;

    private string parentRegionName = string.Empty;

    [ObservableProperty] private ObservableCollection<NavigationItem> settingItems;
    [ObservableProperty] private NavigationItem? selectedItem;
    [ObservableProperty] private IServer? server;

    private KeyboardKeyMappingViewModel? keyboardKeyMappingViewModel;
    private MouseKeyMappingViewModel? mouseKeyMappingViewModel;
    private HorizonShortcutsKeyMappingViewModel? horizonShortcutsKeyMappingViewModel;

    /// <summary>
    ///     Gets the RegionManager from the NavigationService.
    /// </summary>
    public IRegionManager? RegionManager => navigationService.RegionManager;

    /// <summary>
    ///     Gets whether the Keyboard section should be visible.
    /// </summary>
    public bool IsKeyboardSectionVisible => SelectedItem?.Title == Resources.KeyMappings_Keyboard_Title;

    /// <summary>
    ///     Gets whether the Mouse Keys section should be visible.
    /// </summary>
    public bool IsMouseSectionVisible => SelectedItem?.Title == Resources.KeyMappings_MouseKeys_Title;

    /// <summary>
    ///     Gets whether the Horizon Shortcuts section should be visible.
    /// </summary>
    public bool IsHorizonShortcutsSectionVisible => SelectedItem?.Title == Resources.KeyMappings_HorizonShortcuts_Title;

    /// <summary>
    ///     Gets the ViewModel for the Keyboard section.
    /// </summary>
    public KeyboardKeyMappingViewModel KeyboardKeyMappingViewModel =>
        keyboardKeyMappingViewModel ?? (keyboardKeyMappingViewModel = new KeyboardKeyMappingViewModel(
            dialogService, viewsService, keyMappingService, loggerService, eventAggregator));

    /// <summary>
    ///     Gets the ViewModel for the Mouse Keys section.
    /// </summary>
    public MouseKeyMappingViewModel MouseKeyMappingViewModel =>
        mouseKeyMappingViewModel ?? (mouseKeyMappingViewModel = new MouseKeyMappingViewModel(dialogService,
            viewsService, keyMappingService, loggerService));

    /// <summary>
    ///     Gets the ViewModel for the Horizon Shortcuts section.
    /// </summary>
    public HorizonShortcutsKeyMappingViewModel HorizonShortcutsKeyMappingViewModel =>
        horizonShortcutsKeyMappingViewModel ?? (horizonShortcutsKeyMappingViewModel =
            new HorizonShortcutsKeyMappingViewModel(dialogService, viewsService, keyMappingService, loggerService));

    public KeyMappingsSettingViewModel(IGroupPolicies groupPolicies, ILoggerService loggerService,
        INavigationService navigationService, IViewsService viewsService, IKeyMappingService keyMappingService,
        IDialogService dialogService, IEventAggregator eventAggregator)
    {
        this.groupPolicies = groupPolicies;
        logger = loggerService.GetLogger<KeyMappingsSettingViewModel>();
        this.navigationService = navigationService;
        this.viewsService = viewsService;
        this.keyMappingService = keyMappingService;
        this.dialogService = dialogService;
        this.loggerService = loggerService;
        this.eventAggregator = eventAggregator;

        // Initialize navigation items
        settingItems = new ObservableCollection<NavigationItem>
        {
            new(SettingType.KeyMappings.ToString())
            {
                // Every item shares the same key; the sections are told apart only by Title, which
                // the visibility properties compare against.
                Title = Resources.KeyMappings_Keyboard_Title
            },
            new(SettingType.KeyMappings.ToString())
            {
                Title = Resources.KeyMappings_MouseKeys_Title
            },
            new(SettingType.KeyMappings.ToString())
            {
                Title = Resources.KeyMappings_HorizonShortcuts_Title
            }
        };
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // The parameter is read but nothing on this page uses it yet; it is cleared again in
        // OnNavigatedFrom.
        parentRegionName = navigationContext.Parameters.GetValue<string>("RegionName");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");

        // Only set when empty, so a selection made while the page stays active is kept across
        // repeated navigation to the same instance.
        if (SelectedItem == null)
            SelectedItem = SettingItems.First();

        // Runs after the selection is set so the visible section binds to freshly created child
        // ViewModels.
        RefreshChildViewModels();
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Close any open modal dialogs to prevent navigation deadlock
        keyboardKeyMappingViewModel?.CloseDialog();

        // Clean up state
        Server = null;
        parentRegionName = string.Empty;
        // Clearing the selection makes the next OnNavigatedTo fall back to the first section, so
        // each visit starts on Keyboard.
        SelectedItem = null;

        // Clear child ViewModels for sections lazily created
        keyboardKeyMappingViewModel = null;
        // Dropping the cached children here means the next visit builds fresh ones from the
        // services instead of reusing the state from the last visit.
        mouseKeyMappingViewModel = null;
        horizonShortcutsKeyMappingViewModel = null;
    }


    /// <summary>
    ///     Refreshes child ViewModels.
    ///     Called when navigating to this page to ensure fresh data.
    /// </summary>
    private void RefreshChildViewModels()
    {
        try
        {
            // First refresh the keyboard ViewModel if it exists
            if (keyboardKeyMappingViewModel != null)
            {
                // The old keyboard child gets one refresh call before it is discarded; the refresh
                // must happen before the field is nulled or there is nothing to call it on.
                keyboardKeyMappingViewModel.RefreshKeyboardMappings();
            }

            // Then clear all child ViewModels so they are recreated lazily
            keyboardKeyMappingViewModel = null;
            mouseKeyMappingViewModel = null;
            horizonShortcutsKeyMappingViewModel = null;

            // Trigger property changed for UI binding update
            RaisePropertyChanged(nameof(KeyboardKeyMappingViewModel));
            RaisePropertyChanged(nameof(MouseKeyMappingViewModel));
            RaisePropertyChanged(nameof(HorizonShortcutsKeyMappingViewModel));

            logger.LogInformation("Refreshed child ViewModels for key mapping sections");
        }
        catch (Exception ex)
        {
            // A failure is logged and swallowed; the page stays usable with whatever children
            // already exist.
            logger.LogError(ex, "Error refreshing child ViewModels for key mapping sections");
        }
    }

    partial void OnSelectedItemChanged(NavigationItem? oldValue, NavigationItem? newValue)
    {
        // The three visibility flags derive from SelectedItem by comparing titles, so they change
        // together and must each be raised.
        RaisePropertyChanged(nameof(IsKeyboardSectionVisible));
        RaisePropertyChanged(nameof(IsMouseSectionVisible));
        RaisePropertyChanged(nameof(IsHorizonShortcutsSectionVisible));
    }
}
