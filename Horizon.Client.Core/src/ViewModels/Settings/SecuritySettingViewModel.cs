/*
 * Backs the main security settings page, covering the certificate verification mode, the protocol
 * certificate mode and the keylogger blocking switch. The certificate setters write to both the
 * stored preference and the live client, but only when policy and FIPS mode allow it.
 * OnNavigatedTo stores the region name and server from the navigation parameters, subscribes to
 * keylogger state changes and refreshes the bindings. OnNavigatedFrom unsubscribes and clears that
 * state. Each keylogger display property is derived from one cached state field.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

public partial class SecuritySettingViewModel : NavigationViewModelBase
{
    private readonly IPreference preference;
    private readonly IGroupPolicies groupPolicies;
    private readonly IHorizonClient client;

    private readonly INavigationService navigationService;
    private readonly IViewsService viewsService;
    private readonly IEventAggregator eventAggregator;

    /// <summary>
    /// Set from the "RegionName" parameter and used by Advanced to navigate within the same region.
    /// It is empty after the page is left.
    /// </summary>
    private string settingsRegionName;
    private IServer server;

    [ObservableProperty]
    private bool showCertificateVerificationWarning;

    private readonly IKeyloggerBlockingService keyloggerBlockingService;
    /// <summary>
    /// Snapshot of the service state. It is refreshed only in OnKeyloggerBlockingStateChanged and
    /// read by all the keylogger display properties.
    /// </summary>
    private KeyloggerBlockingState keyloggerBlockingState;

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    [RelayCommand]
    private void Advanced()
    {
        // Opens the advanced view in the region this page was shown in. It passes empty
        // parameters, so the advanced page receives no server.
        navigationService.RequestNavigate(settingsRegionName, Resources.Advanced_Text, viewsService.SecurityAdvancedSettingView, new NavigationParameters());
    }

    public HorizonCertificateMode CertificateVerification
    {
        get
        {
            // FIPS mode forces OnlyTrusted regardless of what policy or preference say.
            if (IsFIPSMode)
            {
                return HorizonCertificateMode.OnlyTrusted;
            }

            // A policy value overrides the user's own preference.
            return groupPolicies.CertificateVerification ?? preference.CertificateVerification;
        }
        set
        {
            if (CertCheckModeChangeAllowed)
            {
                preference.CertificateVerification = value;
                client.CertificateMode = value;

                // ProtocolCertModeChangeAllowed depends on the certificate mode, so choosing
                // NotVerified locks the protocol mode.
                RaisePropertyChanged(nameof(ProtocolCertModeChangeAllowed));

                // Evaluate "ShowCertificateVerificationWarning" -> The user can only accept a Server
                // if he has chosen "Ignore certificate verification" in the advanced settings, so it
                // doesn't make sense to evaluate it if there is no server (like in the workspace setup).
                if (server != null)
                {
                    // Only raised when a server was passed in navigation. It is cleared again by
                    // the logout subscription in the constructor.
                    ShowCertificateVerificationWarning = true;
                }
            }
        }
    }

    public bool IsFIPSMode
    {
        get
        {
            // Only group policy is consulted here, and an unset policy means FIPS mode is off.
            return groupPolicies.EnableFIPSMode ?? false;
        }
    }

    public bool CertCheckModeChangeAllowed => groupPolicies.CertificateVerification == null && !IsFIPSMode;

    /// <summary>
    /// All three conditions must hold: certificate verification must not be NotVerified, and
    /// neither the protocol mode policy nor the SSL proxy policy may be set.
    /// </summary>
    public bool ProtocolCertModeChangeAllowed =>
        CertificateVerification != HorizonCertificateMode.NotVerified &&
        groupPolicies.ProtocolCertCheckMode == null &&
        groupPolicies.AllowSSLProxy == null;

    public HorizonProtocolCertificateMode ProtocolCertCheckMode
    {
        get
        {
            return preference.GetProtocolCertificateMode(groupPolicies);
        }
        set
        {
            // Assignments are ignored while the mode is locked.
            if (ProtocolCertModeChangeAllowed)
            {
                preference.ProtocolCertCheckMode = value;
                client.ProtocolCertificateMode = value;
            }
        }
    }

    public HorizonCertificateMode[] HorizonCertificateModes => Enum.GetValues<HorizonCertificateMode>();

    public HorizonProtocolCertificateMode[] HorizonProtocolCertificateModes =>
        Enum.GetValues<HorizonProtocolCertificateMode>();

    public SecuritySettingViewModel(IPreference preference, IGroupPolicies groupPolicies, IHorizonClient client,
        IKeyloggerBlockingService keyloggerBlockingService,
        INavigationService navigationService, IViewsService viewsService, IEventAggregator eventAggregator)
    {
        this.client = client;
        this.preference = preference;
        this.groupPolicies = groupPolicies;
        this.keyloggerBlockingService = keyloggerBlockingService;

        this.navigationService = navigationService;
        this.viewsService = viewsService;

        // The client's FIPS flag forces the stored preference to OnlyTrusted as soon as the view
        // model is built.
        if (client.EnableFIPSMode)
        {
            this.preference.CertificateVerification = HorizonCertificateMode.OnlyTrusted;
        }

        keyloggerBlockingState = keyloggerBlockingService.State;

        if (eventAggregator != null)
        {
            // A server logout hides the warning. If eventAggregator is null, no subscription is
            // made.
            eventAggregator.GetEvent<ServerLoggedOutEvent>().Subscribe(args =>
            {
                ShowCertificateVerificationWarning = false;
            });
        }
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Pairs with the subscription in OnNavigatedTo. Without this, each visit would add another
        // handler and the service would keep updating a page that is no longer shown.
        keyloggerBlockingService.StateChanged -= OnKeyloggerBlockingStateChanged;
        settingsRegionName = string.Empty;
        server = null;
    }

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        settingsRegionName = navigationContext.Parameters.GetValue<string>("RegionName");
        server = navigationContext.Parameters.GetValue<IServer>("Server");

        // Syncs the state before subscribing so the properties are correct even if no event ever
        // fires.
        OnKeyloggerBlockingStateChanged(this, EventArgs.Empty);
        keyloggerBlockingService.StateChanged += OnKeyloggerBlockingStateChanged;

        // Policy or preference may have changed while the page was away, so its bindings are
        // refreshed.
        RaisePropertyChanged(nameof(CertificateVerification));
        RaisePropertyChanged(nameof(ProtocolCertCheckMode));
        RaisePropertyChanged(nameof(ProtocolCertModeChangeAllowed));
    }

    public bool IsKeyloggerBlockingVisible
    {
        get
        {
            return keyloggerBlockingState != KeyloggerBlockingState.Unsupported;
        }
    }

    public bool IsKeyloggerBlockingSwitchOn
    {
        get
        {
            // TurningOn already shows the switch as on, so it does not flip back while the change
            // completes. TurningOff shows it as off.
            return keyloggerBlockingState == KeyloggerBlockingState.On ||
                   keyloggerBlockingState == KeyloggerBlockingState.TurningOn ||
                   keyloggerBlockingState == KeyloggerBlockingState.OnButRestartNeeded;
        }
        set
        {
            // The setter only asks the service to change. The cached state, and therefore the
            // getter, updates later through StateChanged.
            if (value)
            {
                keyloggerBlockingService.TurnOn();
            }
            else
            {
                keyloggerBlockingService.TurnOff();
            }
        }
    }

    public bool IsKeyloggerBlockingSwitchEnabled
    {
        get
        {
            // Only the settled states allow toggling. Transitional states, Error, Unsupported and
            // TurningOffAndRestartNeeded all disable the switch.
            return keyloggerBlockingState == KeyloggerBlockingState.On ||
                   keyloggerBlockingState == KeyloggerBlockingState.Off ||
                   keyloggerBlockingState == KeyloggerBlockingState.OnButRestartNeeded;
        }
    }

    public bool IsKeyloggerBlockingProgressBarVisible
    {
        get
        {
            return keyloggerBlockingState == KeyloggerBlockingState.TurningOn ||
                   keyloggerBlockingState == KeyloggerBlockingState.TurningOff;
        }
    }

    public bool IsKeyloggerBlockingRestartRequired
    {
        get
        {
            return keyloggerBlockingState == KeyloggerBlockingState.OnButRestartNeeded ||
                   keyloggerBlockingState == KeyloggerBlockingState.TurningOffAndRestartNeeded;
        }
    }

    public bool IsKeyloggerBlockingError
    {
        get
        {
            return keyloggerBlockingState == KeyloggerBlockingState.Error;
        }
    }

    private void OnKeyloggerBlockingStateChanged(object sender, EventArgs e)
    {
        keyloggerBlockingState = keyloggerBlockingService.State;

        RaisePropertyChanged(nameof(IsKeyloggerBlockingSwitchOn));
        RaisePropertyChanged(nameof(IsKeyloggerBlockingSwitchEnabled));
        RaisePropertyChanged(nameof(IsKeyloggerBlockingProgressBarVisible));
        RaisePropertyChanged(nameof(IsKeyloggerBlockingRestartRequired));
        RaisePropertyChanged(nameof(IsKeyloggerBlockingError));
    }
}
