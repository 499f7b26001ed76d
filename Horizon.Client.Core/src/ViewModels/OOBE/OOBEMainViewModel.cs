/*
 * Hosts the onboarding dialog and drives its page sequence. The constructor builds an ordered list
 * of view names from the supported features, and opening the dialog sets the page index to zero.
 * Every index change navigates the page region to the matching view and passes this object as the
 * navigation service, which each page uses to set the shared image and the EULA flag. Button state
 * and labels are derived from the index, and finishing or skipping clears the onboarding
 * preference and publishes a completion event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Prism.Events;
using Prism.Regions;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.OOBE;

public partial class OOBEMainViewModel : ViewModelBase, IDialogAware, IOOBENavigationService
{
    private readonly IFeatureSupport featureSupport;
    /// <summary>
    /// Ordered view names: the welcome view first, the feature pages in between, and the done view
    /// last. The list is empty when no feature is supported.
    /// </summary>
    private readonly List<string> pages = [];
    private readonly ILogger logger;
    private readonly IViewsService viewsService;
    private readonly IEventAggregator eventAggregator;
    private readonly IRegionService regionService;
    private readonly IRegionManager regionManager;
    private readonly IPreference preference;

    public OOBEMainViewModel(
        IPreference preference,
        IFeatureSupport featureSupport,
        IGroupPolicies groupPolicies,
        ILoggerFactory loggerFactory,
        IViewsService viewsService,
        IEventAggregator eventAggregator,
        IRegionService regionService,
        IRegionManager regionManager)
    {
        this.preference = preference;
        this.featureSupport = featureSupport;
        this.viewsService = viewsService;
        this.eventAggregator = eventAggregator;
        this.regionService = regionService;
        this.regionManager = regionManager;
        this.logger = loggerFactory.GetLogger<OOBEMainViewModel>();
        SetupPages();
        // Assigned to the field, not the property, so no navigation happens until the dialog is
        // opened.
        currentPageIndex = -1;
        isEULAAccepted = false;
    }

    public int PageCount => pages.Count;

    public string PageRegionName => "OOBEPage";

    public IRegionManager RegionManager => regionManager;

    public string? CurrentPage
    {
        get
        {
            if (CurrentPageIndex >= 0 && CurrentPageIndex < pages.Count)
                return pages[CurrentPageIndex];
            return null;
        }
    }

    [ObservableProperty]
    private string? pageImage;

    /// <summary>
    /// A change here raises notifications for every index-derived property and, through
    /// OnCurrentPageIndexChanged, navigates to the new page.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSetupLater))]
    [NotifyPropertyChangedFor(nameof(CanGoPrePage))]
    [NotifyPropertyChangedFor(nameof(NextButtonText))]
    [NotifyPropertyChangedFor(nameof(CancelButtonText))]
    [NotifyPropertyChangedFor(nameof(CurrentPage))]
    [NotifyPropertyChangedFor(nameof(CanProceed))]
    private int currentPageIndex;

    public bool CanGoPrePage => CurrentPageIndex != 0;

    /// <summary>
    /// With all three features supported the list has five entries, so this is false only at index
    /// 4, the done page.
    /// </summary>
    public bool CanSetupLater => CurrentPageIndex != pages.Count - 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanProceed))]
    private bool isEULAAccepted;

    /// <summary>
    /// Only the welcome page can block progress, and only until the EULA is accepted.
    /// </summary>
    public bool CanProceed =>
        (CurrentPage != viewsService.OOBEWelcomePageView || IsEULAAccepted);

    public string NextButtonText =>
        CurrentPage == viewsService.OOBEDonePageView ?
        Assets.Resources.Done_Text :
        Assets.Resources.Next_Text;

    public string CancelButtonText =>
         CurrentPage == viewsService.OOBEWelcomePageView ?
        Assets.Resources.SkipAll_Text :
        Assets.Resources.SetupLater_Text;

    [RelayCommand]
    private void Cancel()
    {
        // The skip-all and set-up-later labels both end onboarding in the same way.
        CompleteOOBE();
    }


    [RelayCommand]
    private void NextPage()
    {
        if (CurrentPageIndex < pages.Count - 1)
            CurrentPageIndex++;
        else
            CompleteOOBE();
    }

    [RelayCommand]
    private void PrePage()
    {
        if (CurrentPageIndex < pages.Count() && CurrentPageIndex > 0)
            CurrentPageIndex--;
    }

    private void CompleteOOBE()
    {
        // CanCloseDialog allows closing only once this flag is false, so the flag is cleared
        // before the completion event is published.
        preference.OOBEAvailable = false;

        eventAggregator.GetEvent<OOBECompleteEvent>().Publish();
    }

    private void SetupPages()
    {
        pages.Clear();
        if (featureSupport.IsFeatureSupported(Features.DriveSharing))
            pages.Add(viewsService.OOBEDriveSharingPageView);
        if (featureSupport.IsFeatureSupported(Features.Geolocation))
            pages.Add(viewsService.OOBEGeolocationPageView);

        if (featureSupport.IsFeatureSupported(Features.Teams))
            pages.Add(viewsService.OOBEMsTeamsPageView);



        if (pages.Any())
        {
            pages.Insert(0, viewsService.OOBEWelcomePageView);
            pages.Add(viewsService.OOBEDonePageView);
        }
    }
    private void NavigateToCurrentPage()
    {
        var parameters = new NavigationParameters();
        parameters.Add("NavigationService", this);
        // The page view models read this parameter back under the same key and cast it to
        // IOOBENavigationService.
        regionService.NavigateTo(pages[CurrentPageIndex], PageRegionName, parameters);
    }

    public void SetPageImage(string image)
    {
        PageImage = image;
    }


    partial void OnCurrentPageIndexChanged(int value)
    {
        // Every page after the welcome page counts as accepted. Returning to index 0 resets the
        // flag, and the welcome page then restores its own checkbox state by calling
        // SetEULAAccepted during navigation. That is why navigation comes after this reset.
        if(value>0)
            IsEULAAccepted = true;
        else
            IsEULAAccepted = false;

        NavigateToCurrentPage();
    }

    public void SetEULAAccepted(bool isAccepted)
    {
        IsEULAAccepted = isAccepted;
    }


    public event Action<DialogResult>? RequestClose;

    public bool CanCloseDialog()
    {
        return !preference.OOBEAvailable;
    }

    public void OnDialogClosed(DialogResult result)
    {
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        IsEULAAccepted = false;
        // Moving from -1 to 0 triggers navigation to the first page through
        // OnCurrentPageIndexChanged.
        CurrentPageIndex = 0;
    }

}
