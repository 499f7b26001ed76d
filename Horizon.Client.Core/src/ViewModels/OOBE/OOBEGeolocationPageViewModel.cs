/*
 * Onboarding page model for location sharing. On navigation it takes the host's navigation service
 * from the parameters and sets a theme-matched page image. Its single property passes the user's
 * choice straight through to the preference store.
 */
using Horizon.Client.Contracts;
using Prism.Regions;
using Prism.Common;
using Avalonia;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.OOBE;

public class OOBEGeolocationPageViewModel : ViewModelBase, INavigationAware
{
    private const string PageImage = "Assets/oobe_geolocation_light.svg";
    private const string PageImageDark = "Assets/oobe_geolocation_dark.svg";

    private readonly IPreference preference;
    private readonly ILogger logger;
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
        // Falls back to the light image when there is no current application instance.
        if (isDark)
        {
            navigationService!.SetPageImage(PageImageDark);
        }
        else
        {
            navigationService!.SetPageImage(PageImage);
        }
    }

    public bool GeoSharingAllowed
    {
        get { return preference.GeoSharingAllowed; }
        set
        {
            // Writes and notifies on every set, even when the value is unchanged. The getter
            // always reads the stored value, so the checkbox shows what the preference store
            // holds.
            preference.GeoSharingAllowed = value;
            RaisePropertyChanged(nameof(GeoSharingAllowed));
        }
    }

    public OOBEGeolocationPageViewModel(IPreference preference, ILoggerFactory loggerFactory)
    {
        this.preference = preference;
        logger = loggerFactory.GetLogger<OOBEGeolocationPageViewModel>();
    }
}
