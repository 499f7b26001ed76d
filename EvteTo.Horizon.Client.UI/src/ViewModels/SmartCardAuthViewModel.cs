/*
 * Drives the smart-card PIN sign-in view. On navigation it reads the authentication screen from
 * the navigation parameters and seeds the PIN and username hint from the server's parametric
 * preference. It then decides whether the PIN field, hint field and button are locked, hidden or
 * relabelled. The login command publishes ServerConnectingEvent, then either continues past a
 * blocked PIN or submits the PIN and hint to the server, and wipes the PIN afterwards. The cancel
 * command chooses between cancelling authentication, disconnecting, or cancelling a re-login. Both
 * commands act through the screen that OnNavigatedTo sets, so navigation has to happen first.
 */
using Microsoft.Extensions.Localization;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Security;
using System.Timers;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
    public class SmartCardAuthViewModel : BindableBase, INavigationAware
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IStringLocalizer localizer;
        private readonly IGroupPolicies groupPolicies;

        private IAuthenticationScreen screen;
        private DelegateCommand loginCommand;
        private DelegateCommand cancelCommand;
        private SecureString pin;
        private bool isPinLocked;
        private string usernameHint;
        private bool isUsernameHintLocked;
        private bool isUsernameHintEnabledFromBroker; // Hints from broker
        private bool isUsernameHintHidden;          //  view value for both HLL and Broker hints
        private bool isPinBlocked;
        private bool isErrorFooterVisible;
        private string loginButtonText;
        private string error;

        public SmartCardAuthViewModel(IEventAggregator eventAggregator, IStringLocalizer localizer, IGroupPolicies groupPolicies)
        {
            this.eventAggregator = eventAggregator;
            this.localizer = localizer;
            this.groupPolicies = groupPolicies;
        }

        /// <summary>
        /// Null Pin makes the lifted comparison false, so the button needs at least one PIN
        /// character, unless the PIN is blocked and the button only continues.
        /// </summary>
        private bool CanLogin()
        {
            return Pin?.Length > 0 || IsPinBlocked;
        }

        /// <summary>
        /// With a blocked PIN the arguments are ignored and the server is told to continue;
        /// otherwise both are submitted as smart-card credentials. The cancel command reuses this
        /// with nulls.
        /// </summary>
        private void Login(SecureString pin, string usernameHint)
        {
            if (IsPinBlocked)
            {
                screen.Server.ContinueAuthentication();
            }
            else
            {
                screen.Server.SubmitSmartCardAuth(pin, usernameHint);
            }
        }

        private void Login()
        {
            if (screen != null)
            {
                // Subscribers must synchronously respond to the ServerConnectingEvent event.
                // This is used to collect login preferences, and in cases where login preferences
                // must be determined by the user, this methods will block until that user input is collected.
                this.eventAggregator.GetEvent<ServerConnectingEvent>().Publish(screen.Server);

                Login(Pin, UsernameHint);
            }

            // The PIN is wiped and dropped after every attempt, even with no screen set; assigning
            // null also re-queries CanLogin, disabling the button until a new PIN is typed or the
            // PIN is blocked.
            Pin?.Clear();
            Pin = null;
        }
        public string ServerUrl => screen?.Server.Uri.ToString();

        public bool IsHideServerInfo => screen?.Server?.IsHideServerInfo ?? false;

        public string Error
        {
            get => error;
            set
            {
                // Computed from the incoming value before the field changes: the footer shows only
                // when group policy supplies footer text and the new error is non-empty.
                IsErrorFooterVisible = !String.IsNullOrEmpty(ErrorFooterText) && !String.IsNullOrEmpty(value);
                SetProperty(ref error, value);
            }
        }

        public string ErrorFooterText => this.groupPolicies.ErrorFooterText;

        public bool IsErrorFooterVisible
        {
            get { return this.isErrorFooterVisible; }
            set { SetProperty(ref this.isErrorFooterVisible, value); }
        }

        public SecureString Pin
        {
            get { return pin; }
            set
            {
                SetProperty(ref pin, value);
                // Every assignment re-queries CanLogin so the button follows PIN entry; this also
                // creates LoginCommand on first use.
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public bool IsPinLocked
        {
            get { return isPinLocked; }
            set { SetProperty(ref isPinLocked, value); }
        }

        public string UsernameHint
        {
            get { return usernameHint; }
            set { SetProperty(ref usernameHint, value); }
        }

        public bool IsUsernameHintLocked
        {
            get { return isUsernameHintLocked; }
            set { SetProperty(ref isUsernameHintLocked, value); }
        }

        public bool IsUsernameHintHidden
        {
            get { return isUsernameHintHidden; }
            set { SetProperty(ref isUsernameHintHidden, value); }
        }

        public bool IsPinBlocked
        {
            get { return isPinBlocked; }
            set
            {
                SetProperty(ref isPinBlocked, value);
                LoginCommand.RaiseCanExecuteChanged();
            }
        }

        public string LoginButtonText
        {
            get { return loginButtonText; }
            set { SetProperty(ref loginButtonText, value); }
        }

        public CertificateState ServerTrustState => screen?.Server.ServerTrustState ?? CertificateState.None;

        /// <summary>
        /// Built once and reused; it binds the parameterless Login overload, which publishes
        /// ServerConnectingEvent first.
        /// </summary>
        public DelegateCommand LoginCommand => loginCommand ?? (loginCommand = new DelegateCommand(Login, CanLogin));

        public DelegateCommand CancelCommand => cancelCommand ?? (cancelCommand = new DelegateCommand(() =>
        {
            // Anything other than true counts as a first-time login. There an unblocked
            // SmartCardAuth screen cancels authentication, while any other screen name or a
            // blocked PIN drops the connection. During re-authentication only the login is
            // cancelled.
            if (screen.IsReAuthentication != true)
            {
                // pin is blocked, will suggest waiting
                if (screen?.Name == "SmartCardAuth" && !IsPinBlocked)
                {
                    // cancel Authentication
                    Login(null, null);
                }
                else
                {
                    // cancel Connection (smartcardreauth, or blocked smartcardauth)
                    screen.Server.Disconnect(false);
                }
            }
            else
            {
                // cancel reconnecting
                screen.Server.CancelLogin(screen.IsReAuthentication);
            }
        }));

        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        public void OnNavigatedFrom(NavigationContext navigationContext) { }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The caller must pass the screen under the key "screen"; all later state is read from
            // it.
            screen = navigationContext.Parameters.GetValue<IAuthenticationScreen>("screen");
            Error = screen.Error;

            var parametricPreference = screen.Server.ParametricPreference;

            // Resetting first means a new navigation never keeps the previous screen's PIN or hint
            // when the preference has none.
            Pin = null;
            UsernameHint = null;

            // Copied so the post-login Clear wipes only this copy, not the preference's own
            // SecureString; a preset PIN locks the field.
            Pin = parametricPreference?.SmartCardPIN?.Copy();
            IsPinLocked = Pin != null;

            // A partner app credential also locks the field, which drives the auto-login below
            // with a null PIN.
            if (Pin == null && screen.HasPartnerAppCredential == true)
            {
                IsPinLocked = true;
            }

            UsernameHint = parametricPreference?.UsernameHint;
            IsUsernameHintLocked = !String.IsNullOrEmpty(UsernameHint);

            IsPinBlocked = screen.GetValue<bool>("@pinBlocked");
            // A blocked PIN turns the button into a continue action, matching the
            // ContinueAuthentication path in Login.
            LoginButtonText = IsPinBlocked ? localizer["Continue.Text"] : localizer["Login.Text"];

            isUsernameHintEnabledFromBroker = screen.GetValue<bool>("@usernameHintEnabled");
            // The hint shows only when the broker enables it and the PIN is not blocked;
            // enabled=true with blocked=true hides it.
            IsUsernameHintHidden = !isUsernameHintEnabledFromBroker || IsPinBlocked;

            // A re-auth screen with no error of its own shows an explanatory message, which also
            // prevents the auto-login below.
            if (screen?.Name == "SmartCardReAuth" && Error == null)
            {
                Error = localizer["SmartCardReAuth.Text"];
            }

            // These values are read through screen and have no setters, so the view is told
            // explicitly that they may have changed.
            RaisePropertyChanged(nameof(ServerUrl));
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(ServerTrustState));

            // auto-login if pin is preset (or partner app driven login)
            if (IsPinLocked)
            {
                // Auto-login calls the two-argument Login directly, without publishing
                // ServerConnectingEvent or clearing Pin. When an error is showing, the field is
                // unlocked instead so the user can edit and retry.
                if (Error == null)
                {
                    Login(Pin, UsernameHint);
                }
                else
                {
                    IsPinLocked = false;
                }
            }
        }
    }
}
