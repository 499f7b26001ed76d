/*
 * Onboarding page model for Microsoft Teams support. On navigation it takes the host's navigation
 * service from the parameters and sets a theme-matched image. Its checkbox property maps to the
 * WebRTC sharing preference.
 */
using Horizon.Client.Contracts;
using Prism.Regions;
using Prism.Common;
using Avalonia;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.OOBE;

public class OOBEMsTeamsPageViewModel : ViewModelBase, INavigationAware
{
    private const string PageImage = "Assets/oobe_msTeams_light.svg";
    private const string PageImageDark = "Assets/oobe_msTeams_dark.svg";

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
        // Uses the dark image only when the current theme variant is Dark; with no application
        // instance the light image is used.
        if (isDark)
        {
            navigationService!.SetPageImage(PageImageDark);
        }
        else
        {
            navigationService!.SetPageImage(PageImage);
        }
    }

    public bool MsTeamsSupportAllowed
    {
        get { return preference.WebrtcSharingAllowed; }
        set
        {
            // Writes and raises a change only when the stored value differs, so binding the same
            // value back causes no preference write and no extra notification.
            if (preference.WebrtcSharingAllowed != value)
            {
                preference.WebrtcSharingAllowed = value;
                RaisePropertyChanged(nameof(MsTeamsSupportAllowed));
            }
        }
    }

    public OOBEMsTeamsPageViewModel(IPreference preference, ILoggerFactory loggerFactory)
    {
        this.preference = preference;
        logger = loggerFactory.GetLogger<OOBEMsTeamsPageViewModel>();
    }
}
