using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.SDK;
using Horizon.Client.UI;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// Represents the view model for managing privacy-related settings in the application.
/// </summary>
public partial class PrivacySettingViewModel : NavigationViewModelBase
{
    private readonly IPreference preference;
    private readonly IGroupPolicies groupPolicies;
    private readonly IArmOsDisabledFeatures armOsDisabledFeatures;
    private readonly IDialogService dialogService;
    private readonly IServerSettingsService serverSettingsService;
    private readonly IServerService serverService;
    private readonly IHorizonClient client;
    private readonly IEventAggregator eventAggregator;
    private IServer server;
    private bool webRtcSharingAllowed;

    /// <summary>
    /// Gets a value indicating whether data sharing is allowed.
    /// Returns the group policy setting if defined, otherwise returns the user preference.
    /// </summary>
    public bool AllowDataSharing
    {
        // A defined group policy always wins over the user preference, in either direction.
        get => this.groupPolicies.AllowDataSharing ?? this.preference.DataSharingAllowed;
        set
        {
            // only if GroupPolicies are not defined
            if (!this.groupPolicies.AllowDataSharing.HasValue)
            {
                this.preference.DataSharingAllowed = value;
                this.client.AllowDataSharing = value;
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether the allow data sharing control is enabled.
    /// Disabled when group policies define the setting.
    /// </summary>
    public bool IsAllowDataSharingEnabled => !this.groupPolicies.AllowDataSharing.HasValue;

    /// <summary>
    /// Gets a value indicating whether the data sharing option should be visible.
    /// Hidden when logged in to the current server.
    /// </summary>
    public bool IsAllowDataSharingVisible => this.serverService.Current?.IsLoggedIn != true;

    /// <summary>
    /// Gets a value indicating whether the data sharing separator should be visible.
    /// </summary>
    public bool IsDataSharingSeparatorVisible => this.IsCallsSharingVisible && this.IsAllowDataSharingVisible;

    /// <summary>
    /// Gets or sets a value indicating whether WebRTC call sharing is allowed.
    /// </summary>
    public bool WebRtcSharingAllowed
    {
        get => this.webRtcSharingAllowed;
        set => this.SetProperty(ref this.webRtcSharingAllowed, value);
    }

    /// <summary>
    /// Gets a value indicating whether the calls sharing option should be visible.
    /// </summary>
    public bool IsCallsSharingVisible => this.armOsDisabledFeatures?.DisabledMicrosoftTeams is null or false;

    /// <summary>
    /// Gets a value indicating whether client-side WebRTC redirection is force-disabled by group policy.
    /// </summary>
    public bool IsWebRtcRedirectionDisabledForce => this.groupPolicies.EnableWebRTCRedirection is false;

    /// <summary>
    /// Toggles WebRTC call sharing.
    /// When enabling, prompts to turn on WebRTC redirection first if it is not already enabled.
    /// </summary>
    [RelayCommand]
    public async void ChangeWebRtcSharingAllowed()
    {
        // Turning sharing on while redirection is unset by policy and off in preferences needs
        // redirection first; the toggle is reset and the user is offered the General settings page
        // instead.
        if (!this.preference.WebrtcSharingAllowed &&
            this.groupPolicies.EnableWebRTCRedirection is null &&
            !this.preference.IsWebRTCRedirectionEnabled)
        {
            // Puts the bound value back to the stored preference, undoing the toggle the user just
            // made.
            this.WebRtcSharingAllowed = this.preference.WebrtcSharingAllowed;
            if (await this.dialogService.ShowContentAsync(
                    Assets.Resources.WebRtcRedirectionSwitchPopup_Title,
                    Assets.Resources.WebRtcRedirectionSwitchPopup_Content,
                    Assets.Resources.TakeMeThere_Button,
                    Assets.Resources.Cancel_Text,
                    null, DialogButton.Primary, null,
                    "InfoIcon/2px",
                    ["Information"]) == DialogResult.Primary
                && this.server is not null)
            {
                this.serverSettingsService.NavigateToPage(this.server, SettingType.General);
            }

            return;
        }

        // The toggle has already written the new value into the backing field; the preference and
        // sessions are updated only when the two differ.
        if (this.webRtcSharingAllowed != this.preference.WebrtcSharingAllowed)
        {
            this.preference.WebrtcSharingAllowed = this.webRtcSharingAllowed;
            if (this.server is not null)
            {
                HorizonWebrtcSharing sharePerm = new()
                {
                    Permission = this.webRtcSharingAllowed
                        ? HorizonSharingPermission.Allow
                        : HorizonSharingPermission.Deny
                };
                // Every session of the server gets the new permission; sessions without a remote
                // context are skipped.
                foreach (ISession session in this.server.Sessions)
                {
                    session.RemoteContext?.SetWebrtcSharingPerm(sharePerm);
                }
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether geolocation sharing is supported.
    /// </summary>
    public bool IsGeoSharingSupported => true;

    /// <summary>
    /// Gets or sets a value indicating whether geolocation sharing is allowed.
    /// Updates all active session contexts when changed.
    /// </summary>
    public bool GeoSharingAllowed
    {
        get => this.preference.GeoSharingAllowed;
        set
        {
            // Guard avoids pushing the same setting to every open session again.
            if (value != this.preference.GeoSharingAllowed)
            {
                this.preference.GeoSharingAllowed = value;

                if (this.server is not null)
                {
                    foreach (ISession session in this.server.Sessions)
                    {
                        session.RemoteContext?.SetGeolocationRedirectionEnabled(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PrivacySettingViewModel"/> class.
    /// </summary>
    /// <param name="preference">The user preferences service.</param>
    /// <param name="groupPolicies">The group policies providing enforced settings.</param>
    /// <param name="armOsDisabledFeatures">Arm OS-level feature restrictions, or null when not on ARM.</param>
    /// <param name="client">The Horizon client instance for applying data sharing settings.</param>
    /// <param name="dialogService">Dialog service used to prompt the user for confirmation.</param>
    /// <param name="serverSettingsService">Service used to navigate to server settings pages.</param>
    /// <param name="serverService">Service for accessing the current connected server.</param>
    /// <param name="eventAggregator">Event aggregator for subscribing to login/logout events.</param>
    public PrivacySettingViewModel(IPreference preference, IGroupPolicies groupPolicies,
        IArmOsDisabledFeatures armOsDisabledFeatures,
        IHorizonClient client, IDialogService dialogService, IServerSettingsService serverSettingsService,
        IServerService serverService, IEventAggregator eventAggregator)
    {
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.client = client;
        this.armOsDisabledFeatures = armOsDisabledFeatures;

        this.dialogService = dialogService;
        this.serverSettingsService = serverSettingsService;
        this.serverService = serverService;
        this.server = null;
        // Seeded here and again on each navigation, because the preference may change while the
        // page is not shown.
        this.WebRtcSharingAllowed = this.preference.WebrtcSharingAllowed;
        this.eventAggregator = eventAggregator;

        // These subscriptions keep no tokens, so they are never unsubscribed.
        this.eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(_ => { this.OnDataSharingVisibilityChanged(); });
        this.eventAggregator.GetEvent<ServerLoggedInEvent>().Subscribe(_ => { this.OnDataSharingVisibilityChanged(); });
    }

    private void OnDataSharingVisibilityChanged()
    {
        this.OnPropertyChanged(nameof(IsAllowDataSharingVisible));
        this.OnPropertyChanged(nameof(IsDataSharingSeparatorVisible));
    }

    /// <inheritdoc />
    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        // Null when the navigation carries no "Server" parameter; every per-session update below
        // is then skipped.
        this.server = navigationContext.Parameters.GetValue<IServer>("Server");
        this.WebRtcSharingAllowed = this.preference.WebrtcSharingAllowed;
        this.OnPropertyChanged(nameof(this.GeoSharingAllowed));
        this.OnDataSharingVisibilityChanged();
    }

    /// <inheritdoc />
    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);
        // Cleared so that changes made while away from the page do not reach that server's
        // sessions.
        this.server = null;
    }
}
