/*
 * Welcome page model that keeps the local EULA checkbox state and mirrors it to the onboarding
 * host, which gates the next button on it.
 */
using Prism.Regions;
using Prism.Common;
using Avalonia;
using CommunityToolkit.Mvvm.ComponentModel;

namespace Horizon.Client.ViewModels.OOBE;

public partial class OOBEWelcomePageViewModel : ViewModelBase, INavigationAware
{
    private const string PageImage = "Assets/client_logo.svg";

    private IOOBENavigationService? navigationService;

    [ObservableProperty]
    private bool isEULAAccepted;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        navigationService = (IOOBENavigationService?)navigationContext.Parameters["NavigationService"];

        navigationService!.SetPageImage(PageImage);
        // Pushes the checkbox state on every arrival, because the host resets its flag when
        // returning to this page.
        navigationService.SetEULAAccepted(IsEULAAccepted);
    }

    partial void OnIsEULAAcceptedChanged(bool value)
    {
        // Null-conditional because the checkbox can change before the first navigation supplies
        // the service.
        navigationService?.SetEULAAccepted(value);
    }
}
