/*
 * Exposes the setting that installs shortcuts automatically for the current server. A group policy
 * value, when present, overrides the stored server preference and locks the toggle, and Ws1 mode
 * turns the setting off and locks it as well. Each navigation to the page re-raises both
 * properties so the view reads them for the server that is current at that time.
 */
using Horizon.Client.Contracts;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

public class ShortcutsSettingViewModel : ServerSettingViewModelBase
{
    private readonly IGroupPolicies groupPolicies;

    public bool AllowChangeShortcutsInstall
    {
        get
        {
            return !groupPolicies.AutoInstallShortcuts.HasValue && !Server.IsWs1Mode;
        }
    }

    public bool AutoInstallShortcutsEnabled
    {
        get
        {
            // Precedence is Ws1 mode (always false), then the policy value, then the server
            // preference.
            return Server.IsWs1Mode ? false : groupPolicies.AutoInstallShortcuts ?? ServerPreference.InstallShortcutEnabled;
        }
        set
        {
            // Writes made while the toggle is locked are dropped, leaving the preference as it
            // was.
            if (AllowChangeShortcutsInstall)
            {
                ServerPreference.InstallShortcutEnabled = value;
            }
        }
    }

    public ShortcutsSettingViewModel(IGroupPolicies groupPolicies)
    {
        this.groupPolicies = groupPolicies;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        RaisePropertyChanged("AllowChangeShortcutsInstall");
        RaisePropertyChanged("AutoInstallShortcutsEnabled");
    }
}
