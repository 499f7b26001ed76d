/*
 * Shared base for settings pages that show a list of navigation items plus footer items. Selecting
 * an item clears the page's region, navigates it to that item's view, and swaps icons so only the
 * selected item shows its solid image. Subclasses supply the region name and the item factories.
 * Both collections are built lazily and can be discarded with ResetAllItems so they are rebuilt on
 * next access.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Prism.Regions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels
{
    public abstract partial class SettingsViewModelBase : ViewModelBase
    {
        private readonly ILogger logger;
        private readonly INavigationService navigationService;

        private ObservableCollection<NavigationItem>? settingItems;
        private ObservableCollection<NavigationItem>? footerItems;
        private NavigationItem? selectedItem;

        public abstract string RegionName { get; }

        protected abstract ObservableCollection<NavigationItem> CreateSettingItems();
        protected abstract ObservableCollection<NavigationItem> CreateFooterItems();

        /// <summary>
        /// Gets or sets the selected navigation item.
        /// </summary>
        public NavigationItem? SelectedItem
        {
            get => selectedItem;
            set
            {
                // Null and the current value are ignored, so a binding cannot clear the selection.
                // Only ResetAllItems does that.
                if (selectedItem != value && value != null)
                {
                    SetProperty(ref selectedItem, value);

                    if (value.View != null)
                    {
                        // The region is cleared first so the new view replaces the one already
                        // shown rather than stacking with it.
                        navigationService.ResetRegion(RegionName);
                        navigationService.RequestNavigate(RegionName, value.Title, value.View, CreateNavigationParameters(value));
                    }
                    else
                    {
                        logger.For().Trace("No region or view specified for {category}", value.Category);
                    }

                    // This runs even when the item has no view, so the highlight still follows the
                    // selection.
                    UpdateSelectedIconSources();
                }
            }
        }

        private void UpdateSelectedIconSources()
        {
            // Both collections are walked because the selected item may be in either of them.
            // Reading them here creates them if they have not been built yet.
            foreach (var item in SettingItems)
            {
                item.SelectedIconSource = item == SelectedItem ? item.ImageSolid : item.Image;
            }

            foreach (var item in FooterItems)
            {
                item.SelectedIconSource = item == SelectedItem ? item.ImageSolid : item.Image;
            }
        }

        /// <summary>
        /// Gets the collection of setting navigation items.
        /// </summary>
        public ObservableCollection<NavigationItem> SettingItems
        {
            get
            {
                return settingItems ?? (settingItems = CreateSettingItems());
            }
        }

        /// <summary>
        /// Gets the collection of footer navigation items.
        /// </summary>
        public ObservableCollection<NavigationItem> FooterItems
        {
            get
            {
                return footerItems ?? (footerItems = CreateFooterItems());
            }
        }

        public IRegionManager? RegionManager => navigationService.RegionManager;

        [RelayCommand]
        public void BreadcrumbNavigate(NavigationJournal journal)
        {
            navigationService.RequestBackTo(RegionName, journal);
        }

        /// <summary>
        /// Every page's view receives the region name under the "RegionName" key. Overrides can add
        /// more entries.
        /// </summary>
        protected virtual NavigationParameters CreateNavigationParameters(NavigationItem item)
        {
            var navigationParameters = new NavigationParameters();
            navigationParameters.Add("RegionName", RegionName);
            return navigationParameters;
        }

        protected void ResetAllItems()
        {
            settingItems = null;
            footerItems = null;
            // The backing field is cleared without raising a change notification, so assigning the
            // previously selected item again is no longer skipped by the equality check in
            // SelectedItem.
            selectedItem = null;
            // Notifying here makes bindings read the properties again, and that read rebuilds the
            // collections through the abstract factories.
            RaisePropertyChanged(nameof(SettingItems));
            RaisePropertyChanged(nameof(FooterItems));
        }

        protected SettingsViewModelBase(INavigationService navigationService, ILogger logger)
        {
            this.logger = logger;
            this.navigationService = navigationService;
        }
    }
}
