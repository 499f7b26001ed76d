/*
 * Final onboarding page model: when navigated to, it takes the host's navigation service from the
 * navigation parameters and asks it to show the light or dark completion image that matches the
 * current application theme.
 */
using Horizon.Client.Contracts;
using Prism.Regions;
using Prism.Common;
using Avalonia;

namespace Horizon.Client.ViewModels.OOBE;

public class OOBEDonePageViewModel : ViewModelBase, INavigationAware
{
    private const string PageImage = "Assets/oobe_done_light.svg";
    private const string PageImageDark = "Assets/oobe_done_dark.svg";

    private IOOBENavigationService? navigationService;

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

        // Set page image based on theme
        var isDark = Application.Current?.ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark;
        // The theme is read once per navigation. If Application.Current is null the comparison is
        // false and the light image is used.
        if (isDark)
        {
            navigationService!.SetPageImage(PageImageDark);
        }
        else
        {
            navigationService!.SetPageImage(PageImage);
        }
    }
}
