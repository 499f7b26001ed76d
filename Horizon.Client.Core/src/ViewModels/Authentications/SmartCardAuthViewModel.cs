/*
 * A Prism navigation view model for the smart card login step. OnNavigatedTo reads the server and
 * authentication objects from the navigation parameters and fills in the certificate, PIN,
 * username hint and blocked state. When a PIN is preset and no error is shown, it submits at once.
 * Login and Cancel forward to the server as a smart card submission, a continue, a disconnect or a
 * cancel, depending on the blocked and re-authentication flags. The PIN validation handler is
 * attached at the end of OnNavigatedTo, except when it auto-submits, and detached in
 * OnNavigatedFrom, which also resets all state.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;

using Prism.Regions;

using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;

using Serilog.Events;

using Microsoft.Extensions.Logging;
using Horizon.Client.Extensions;

using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class SmartCardAuthViewModel : ViewModelBase,
                                                  INavigationAware,
                                                  IErrorFooterViewModel
    {
        private ILogger logger;
        private ILoggerFactory loggerFactory;
        private IHorizonAuthentication? authentication;
        private bool isUsernameHintEnabledFromBroker;
        private IRegionManager regionManager;
        private readonly ICertificateService certificateService;
        private readonly UI.IWindowManager windowManager;
        private readonly IGroupPolicies groupPolicies;

        [ObservableProperty]
        private IAntiKeyLoggerService antiKeyLoggerService;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        private IServer? server;
        public Uri? ServerUrl
        {
            get => Server?.Uri;
        }
        /// <summary>
        /// Not covered by the NotifyPropertyChangedFor attributes on server, so OnNavigatedTo
        /// raises its change notification by hand.
        /// </summary>
        public bool IsHideServerInfo
        {
            get => server?.IsHideServerInfo ?? false;
        }

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsErrorFooterVisible))]
        private string? error;

        [ObservableProperty]
        private ICertificateItem? selectedCertificate;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        private SecureString? pin;

        [ObservableProperty]
        private bool isPinLocked;

        [ObservableProperty]
        private string? usernameHint;

        [ObservableProperty]
        private bool isUsernameHintLocked;

        [ObservableProperty]
        private bool isUsernameHintHidden;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        private bool isPinBlocked;

        [ObservableProperty]
        private string loginButtonText;

        [ObservableProperty]
        private bool canUseAnotherCertificate;

        [ObservableProperty]
        private string[]? pinErrors;

        public HorizonCertificateState ServerTrustState
        {
            get => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;
        }

        /// <summary>
        /// Runs before the backing field is replaced and wipes the outgoing SecureString's
        /// contents. Reassigning the same instance skips the wipe, so the PIN being kept is not
        /// erased.
        /// </summary>
        partial void OnPinChanging(SecureString? value)
        {
            if (Pin != value)
            {
                // Clear old pin.
                Pin?.Clear();
            }
        }

        /// <summary>
        /// Re-evaluated whenever Pin or IsPinBlocked changes, through their
        /// NotifyCanExecuteChangedFor attributes. An empty PIN with no block gives false. A blocked
        /// PIN gives true whatever the PIN holds, because continuing needs no PIN.
        /// </summary>
        public bool CanLogin
        {
            get => ((Pin?.Length > 0)) || IsPinBlocked;
        }

        /// <summary>
        /// With a blocked PIN the entered values are ignored and the server is told to continue.
        /// Otherwise the certificate's HzCertificate is sent, or null when no certificate is given.
        /// </summary>
        private void Login(ICertificateItem? cert, SecureString? pin, string? usernameHint)
        {
            // If the PIN is blocked, do not login, instead continue with the authentication.
            if (IsPinBlocked)
            {
                server.ContinueAuthentication();
                return;
            }

            server.SubmitSmartCardAuth(cert?.HzCertificate, pin, usernameHint);
        }

        [RelayCommand(CanExecute = nameof(CanLogin))]
        public void Login()
        {
            // Without an authentication object nothing is sent, but the PIN is still wiped and
            // reset below.
            if (authentication != null)
            {
                Login(SelectedCertificate, Pin, UsernameHint);
            }

            // Clear PIN from memory.
            Pin?.Clear();
            Error = default;
            Pin = default;
        }

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        public bool IsErrorFooterVisible => ErrorFooterHelper.IsVisible(ErrorFooterText, Error);

        /// <summary>
        /// Handles only Pin changes. A null PIN clears the errors, because the null-conditional
        /// length check is not equal to zero. A PIN typed and then fully deleted has length 0 and
        /// gets the required-field message.
        /// </summary>
        private void UpdateErrors(object sender, PropertyChangedEventArgs args)
        {
            if (String.Equals(nameof(Pin), args.PropertyName))
            {
                PinErrors = default;

                if (Pin?.Length == 0)
                {
                    PinErrors = new[] { String.Format(Assets.Resources.CustomFieldRequired_Text, Assets.Resources.Pin_Label) };
                }
            }
        }

        [RelayCommand]
        public void Cancel()
        {
            // Outside re-authentication, an unblocked PIN goes through Login with all nulls, which
            // reaches SubmitSmartCardAuth(null, null, null). A blocked PIN disconnects instead.
            // Re-authentication always cancels the login.
            if (authentication?.IsReAuthentication != true)
            {
                if (!IsPinBlocked)
                {
                    Login(default, default, default);
                }
                else
                {
                    server.Disconnect(false);
                }
            }
            else
            {
                server.CancelLogin(authentication?.IsReAuthentication);
            }

            return;
        }

        [RelayCommand]
        public void UseAnotherCertificate()
        {
            // The keys match those that OnNavigatedTo reads, so the certificate picker receives
            // the same server and authentication.
            var parameters = new NavigationParameters
            {
                { "Authentication", authentication },
                { "Server", Server }
            };

            regionManager.RequestNavigate("ServerAuthRegion", "X509CertificateAuth", parameters);
        }

        /// <summary>
        /// Always true, so Prism reuses this instance rather than creating a new one.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Detached first, so the resets below do not trigger PIN validation.
            PropertyChanged -= UpdateErrors;
            Error = default;
            Pin?.Clear();
            Pin = default;
            UsernameHint = default;
            SelectedCertificate = default;
            IsPinBlocked = default;
            Server = default;
            authentication = default;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>(nameof(Server));
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
            Error = authentication?.Error;
            var parametricPreferences = Server?.ParametricPreference;

			SelectedCertificate = default;

			// For re-authentication the certificate is rebuilt from the one already used, and
			// switching is disabled. Otherwise it comes from the parameters, and switching is
			// offered only when there is more than one smart card certificate.
			if (authentication?.IsReAuthentication == true)
            {
				if (authentication?.CertificateUsed != null)
				{
					SelectedCertificate = new CertificateViewModel(loggerFactory, certificateService, windowManager, authentication.CertificateUsed);
				}

				CanUseAnotherCertificate = false;
            }
            else
            { 
				SelectedCertificate = navigationContext.Parameters.GetValue<ICertificateItem>(nameof(SelectedCertificate));
				CanUseAnotherCertificate = (authentication?.SmartCardCertificates.Count > 1);
            }

            // Assigning null first wipes any PIN left from an earlier visit, through
            // OnPinChanging.
            Pin = default;
            UsernameHint = default;

            // SecureString.Copy gives this view model its own instance. Clearing Pin later then
            // leaves the preference's PIN intact.
            Pin = parametricPreferences?.SmartCardPIN?.Copy();
            IsPinLocked = Pin != default;

            // With no preset PIN, a partner app credential still locks the PIN field.
            if (!(Pin != default))
            {
                if (authentication?.HasPartnerAppCredential == true)
                {
                    IsPinLocked = true;
                }
            }

            UsernameHint = parametricPreferences?.UsernameHint;
            // A preset hint locks the hint field. A null or empty hint leaves it editable.
            IsUsernameHintLocked = !string.IsNullOrEmpty(UsernameHint);

            IsPinBlocked = authentication?.IsPinBlocked == true;
            LoginButtonText = IsPinBlocked
                              ? Assets.Resources.Continue_Text
                              : Assets.Resources.Login_Text;

            isUsernameHintEnabledFromBroker = authentication?.IsUsernameHintEnabled == true;
            // The hint is hidden when the broker does not enable it or when the PIN is blocked,
            // since a blocked PIN only continues.
            IsUsernameHintHidden = (!isUsernameHintEnabledFromBroker || IsPinBlocked);

			// A default re-authentication message is shown only when the authentication carried no
			// error of its own.
			if (authentication?.IsReAuthentication == true && Error is null)
			{
                Error = Assets.Resources.SmartCardReAuth_Text;
			}

            // Raise notifications after all auth flow output parameters are set.
            RaisePropertyChanged(nameof(ServerUrl));
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(ServerTrustState));
            RaisePropertyChanged(nameof(IsPinBlocked));
            RaisePropertyChanged(nameof(SelectedCertificate));
            // Only the footer's length is logged, not its text.
            logger.For().Debug("Error footer: {FooterStatus}.",
                IsErrorFooterVisible ? $"visible ({ErrorFooterText.Length} chars)" : "not visible");

            // A locked PIN with no error submits immediately and returns. That return skips the
            // command refresh and the UpdateErrors subscription. If an error is present, the lock
            // is released so the user can correct the input.
            if (IsPinLocked)
            {
                if (Error == null)
                {
                    // Invoke Login command automatically
                    Login(selectedCertificate, Pin, UsernameHint);
                    return;
                }
                else
                {
                    IsPinLocked = false;
                }
            }

            // Refreshes the button state, because Pin and IsPinBlocked were assigned above.
            LoginCommand.NotifyCanExecuteChanged();
            PropertyChanged += UpdateErrors;
        }

        /// <summary>
        /// The logger is created from the same factory that is stored for building
        /// CertificateViewModel instances during re-authentication.
        /// </summary>
        public SmartCardAuthViewModel(IAntiKeyLoggerService antiKeyLoggerService, ILoggerFactory loggerFactory, IGroupPolicies groupPolicies, IRegionManager regionManager, ICertificateService certificateService, UI.IWindowManager windowManager)
        {
            this.antiKeyLoggerService = antiKeyLoggerService;
            logger = loggerFactory.GetLogger<SmartCardAuthViewModel>();
            this.loggerFactory = loggerFactory;
            this.regionManager = regionManager;
            this.certificateService = certificateService;
            this.windowManager = windowManager;
            this.groupPolicies = groupPolicies;
        }
    }
}
