/*
 * Backs a general settings page that works both with a server, passed as the "Server" navigation
 * parameter, and without one. Most switches read a group policy first and fall back to the stored
 * preference. Their setters write only the preference, so a policy value keeps winning, and a
 * matching "Enabled" or "Locked" property tells the view when that is so. OnNavigatedTo stores the
 * server and raises change for the properties that depend on it, and OnNavigatedFrom clears it.
 */
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

public class GeneralSettingViewModel(
        IGroupPolicies groupPolicies,
        IPreference preference,
        IHorizonClient client,
        IServerService serverService)
        : NavigationViewModelBase
{
    public IServer Server { get; protected set; }
    public IServerPreference ServerPreference => this.Server.ServerPreference;
    public bool UnauthenticatedAccess
    {
        get
        {
            // Precedence runs from group policy to the server's parametric preference, then the
            // launch setting from serverService, then the stored preference; e.g. with no policy
            // and a parametric value of true, true is returned whatever the preference holds.
            if (groupPolicies?.UnauthenticatedAccessEnabled.HasValue == true)
            {
                return groupPolicies.UnauthenticatedAccessEnabled.Value;
            }

            if (this.Server?.ParametricPreference?.UnauthenticatedAccess is bool value)
            {
                return value;
            }

            return serverService.LaunchAnonymousLoginEnabled is bool value1 ? value1 : preference.AnonymousLoginEnabled;
        }
        set
        {
            // Only the lowest-priority source is written, so the getter ignores this value while
            // any higher source is set.
            preference.AnonymousLoginEnabled = value;
        }
    }
    public bool UnauthenticatedAccessEnabled
    {
        // True only when none of the three higher sources is set, which is exactly when a value
        // written by the setter is read back.
        get
        {
            if (groupPolicies?.UnauthenticatedAccessEnabled.HasValue == true)
            {
                return false;
            }
            if (this.Server?.ParametricPreference?.UnauthenticatedAccess is not null || serverService.LaunchAnonymousLoginEnabled.HasValue)
            {
                return false;
            }
            return true;
        }
    }

    public bool LoginAsCurrentUserVisible
    {
        // An unset policy counts as allowing display, and the client must also report that
        // current-user login is possible.
        get => groupPolicies.LogInAsCurrentUserDisplay != false && client.CanLoginAsCurrentUser();
    }

    public bool LoginAsCurrentUserChecked
    {
        get => preference.LoginAsCurrentUser;
        set => preference.LoginAsCurrentUser = value;
    }

    public bool RememberUserNameAndDomain
    {
        // The preference stores the negated flag, so checking the box clears
        // NeverRememberUsernameDomain.
        get => !preference.NeverRememberUsernameDomain;
        set => preference.NeverRememberUsernameDomain = !value;
    }

    /// <summary>
    /// Either policy set to true disables the box; unset or false leaves it enabled.
    /// </summary>
    public bool IsRememberUserNameAndDomainEnabled => !(groupPolicies.DontDisplayLastUserName == true || groupPolicies.DontDisplayLastDomain == true);

    public bool AutoConnectWhenOnlyOneEntitlement
    {
        get => groupPolicies?.SingleAutoConnect is bool value ? value : preference.AutoConnectWhenOnlyOneEntitlement;
        set => preference.AutoConnectWhenOnlyOneEntitlement = value;
    }

    public bool IsAutoConnectWhenOnlyOneEntitlementEnabled => !(groupPolicies?.SingleAutoConnect.HasValue == true);

    public bool AutoSelectCertificate
    {
        get => preference.AutoConnectForSingleCert;
        set => preference.AutoConnectForSingleCert = value;
    }

    public bool AutoSelectCertificateVisible => false;

    public bool HideClientAfterLaunchSession
    {
        get => groupPolicies?.HideClientAfterLaunchSession is bool value ? value : preference.HideClientAfterLaunchSession;
        set => preference.HideClientAfterLaunchSession = value;
    }

    public bool IsHideClientAfterLaunchSessionEnabled => !(groupPolicies?.HideClientAfterLaunchSession.HasValue == true);

    /// <summary>
    /// Shown only when no server was passed; IsDisplayPreferenceVisible follows the same value.
    /// </summary>
    public bool IsHideClientAfterLaunchSessionVisible => this.Server == null;

    public bool IsDisplayPreferenceVisible => IsHideClientAfterLaunchSessionVisible ? true : false;

    public bool CanUpdateAutoSignOutWhenDisconnecting
    {
        // Only a ForcePrivateMode policy of true blocks this; null or false allow it.
        get => groupPolicies?.ForcePrivateMode != true;
    }

    public bool ShowSystemBatteryStatus => false; // platform currently does not support battery status

    public bool IsUnauthenticatedAccessVisible => true;

    public bool IsShortcutVisible => true;

    public bool IsShowSystemBatteryStatusVisible => false; // Platform does not currently support battery status updates

    // Web Visit Settings

    public bool IsWebRtcSwitchVisible => true;

    public bool WebRtcRedirectionEnabled
    {
        get => groupPolicies.EnableWebRTCRedirection is bool policy ? policy : preference.IsWebRTCRedirectionEnabled;
        set
        {
            // Compared with the preference and not the getter, so under a WebRTC policy the stored
            // value can still change while the shown value stays with the policy; change is raised
            // only when the stored value changes.
            if (value != preference.IsWebRTCRedirectionEnabled)
            {
                preference.IsWebRTCRedirectionEnabled = value;
                RaisePropertyChanged(nameof(WebRtcRedirectionEnabled));
            }
        }
    }

    public bool WebRtcRedirectionLocked => groupPolicies.EnableWebRTCRedirection is bool;

    // Azure Active Directory login

    public bool AzureActiveDirectoryLoginVisible => groupPolicies.AzureActiveDirectoryLoginDisplay != false && client.CanAzureActiveDirectoryLogin();

    public bool AzureActiveDirectoryLoginChecked
    {
        get => preference.AzureActiveDirectoryLogin;
        set
        {
            preference.AzureActiveDirectoryLogin = value;
            RaisePropertyChanged(nameof(AzureActiveDirectoryLoginChecked));
        }
    }

    // WS1 Desktop Shortcuts

    public bool AutoInstallShortcutsEnabled
    {
        // Returns false when there is no server or the server is in WS1 mode, because
        // Server?.IsWs1Mode == false holds only for a non-WS1 server; otherwise the
        // AutoInstallShortcuts policy wins over the server preference.
        get => Server?.IsWs1Mode == false ? groupPolicies.AutoInstallShortcuts is bool value ? value : ServerPreference.InstallShortcutEnabled : false;
        set
        {
            // Needs Server to be set; the setting is stored first, then shortcuts are installed at
            // once, without subfolders, or uninstalled.
            ServerPreference.InstallShortcutEnabled = value;
            if (value) { Server.InstallShortcuts(allowSubfolders: false); }
            else { Server.UninstallShortcuts(); }
            RaisePropertyChanged(nameof(AutoInstallShortcutsEnabled));
        }
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        // May be null, in which case the server-dependent properties raised below fall back to
        // their no-server values, e.g. AutoInstallShortcutsEnabled reads false.
        Server = navigationContext.Parameters.GetValue<IServer>("Server");

        // update bindings to current value sets
        RaisePropertyChanged(nameof(AutoInstallShortcutsEnabled));
        RaisePropertyChanged(nameof(UnauthenticatedAccess));
        RaisePropertyChanged(nameof(UnauthenticatedAccessEnabled));
        RaisePropertyChanged(nameof(IsHideClientAfterLaunchSessionVisible));
        RaisePropertyChanged(nameof(IsDisplayPreferenceVisible));
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);

        Server = null;
    }
}
