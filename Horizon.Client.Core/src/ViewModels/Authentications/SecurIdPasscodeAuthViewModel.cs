/*
 * Backs a SecurID passcode login form with username and passcode fields. OnNavigatedTo reads the
 * server and authentication from the Prism navigation parameters and prefills the username from
 * saved preferences unless an error is shown. It then resolves labels and header through
 * SetAuthHeadAndLabels and subscribes UpdateErrors to its own PropertyChanged. That handler
 * validates the username and refreshes the Login command when the passcode changes. Login submits
 * to the server, Cancel asks the server to cancel, and both wipe the passcode. OnNavigatedFrom
 * unsubscribes and clears the errors, server, authentication and passcode.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Prism.Events;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Versioning;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class SecurIdPasscodeAuthViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IEventAggregator eventAggregator;

        [ObservableProperty]
        private string usernameLabel;

        [ObservableProperty]
        private string passcodeLabel;

        [ObservableProperty]
        private string authHeader;

        private IPreference preference;
        private readonly IGroupPolicies groupPolicies;
        private string error;

        [ObservableProperty]
        private bool isRsaLogoVisible;

        [ObservableProperty]
        private bool isUserLocked;

        [ObservableProperty]
        private bool isErrorFooterVisible;

        [ObservableProperty]
        private string[] usernameErrors;

        private IHorizonAuthentication authentication;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        private IServer server;

        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        private string username;

        [ObservableProperty]
        private SecureString passcode;

        [ObservableProperty]
        private IAntiKeyLoggerService antiKeyLoggerService;

        public Uri ServerUrl => Server?.Uri;

        public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        public string Error
        {
            get { return error; }
            set
            {
                // Footer visibility is worked out from the policy footer text and the incoming
                // value before that value is stored.
                IsErrorFooterVisible = ErrorFooterHelper.IsVisible(ErrorFooterText, value);
                SetProperty(ref error, value, nameof(Error));
            }
        }

        [RelayCommand]
        public void Cancel()
        {
            Passcode?.Clear();
            Passcode = null;
            Server.CancelLogin(authentication?.IsReAuthentication);
        }

        [RelayCommand(CanExecute = nameof(CanLogin))]
        private void Login()
        {
            if (authentication is not null && Server is not null)
            {
                Server.SubmitSecurIdPasscode(Username, Passcode);
            }
            // The passcode is wiped whether or not it was submitted; the change reaches
            // UpdateErrors, which refreshes Login's enabled state.
            Passcode?.Clear();
            Passcode = null;
        }

        public bool CanLogin()
        {
            // A null passcode yields a null string here, so Login stays disabled until both fields
            // hold text.
            return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Passcode?.ToPlainString());
        }

        /// <summary>
        /// Fills labels and header by precedence: first the authentication's values. If both of its
        /// labels are empty, all three come from group policies. An empty header falls back to the
        /// authentication's, and each empty label falls back to its resource default. For example,
        /// empty authentication labels with a policy username label and no policy passcode label
        /// give that username label and the default passcode label.
        /// </summary>
        private void SetAuthHeadAndLabels()
        {
            UsernameLabel = authentication.UsernameLabel;
            PasscodeLabel = authentication.PasscodeLabel;
            AuthHeader = authentication.AuthHeader;
            if (string.IsNullOrEmpty(UsernameLabel) && string.IsNullOrEmpty(PasscodeLabel))
            {
                UsernameLabel = groupPolicies.UsernameLabel;
                PasscodeLabel = groupPolicies.PasscodeLabel;
                AuthHeader = groupPolicies.AuthHeader;
            }
            if (string.IsNullOrEmpty(AuthHeader))
            {
                AuthHeader = authentication.AuthHeader;
            }
            if (string.IsNullOrEmpty(UsernameLabel))
            {
                UsernameLabel = Resources.UsernameLabel_Text;
            }
            if (string.IsNullOrEmpty(PasscodeLabel))
            {
                PasscodeLabel = Resources.PasscodeLabel_Text;
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Detaching first keeps the Passcode reset below from running the handler, and pairs
            // with the subscription at the end of OnNavigatedTo so one handler is attached per
            // visit.
            PropertyChanged -= UpdateErrors;
            UsernameErrors = null;
            Error = string.Empty;
            Server = null;
            authentication = null;
            Passcode?.Clear();
            Passcode = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
            // The parametric preference wins over the remembered lock preference, and within it
            // TokenUserName wins over UserName.
            var parametricPreference = Server.ParametricPreference ?? Server.RememberedLockPreference;
            string username = parametricPreference?.TokenUserName ?? parametricPreference?.UserName;
            IsUserLocked = authentication.UserReadonly;
            Error = authentication.Error;
            // When an error is present, Username is left as it was, since OnNavigatedFrom does not
            // reset it.
            if (string.IsNullOrEmpty(Error))
            {
                if (IsUserLocked)
                {
                    // A read-only username comes from the authentication first, falling back to
                    // the saved one.
                    Username = authentication.User ?? username;
                }
                else
                {
                    Username = username;
                    if (string.IsNullOrEmpty(Username))
                    {
                        // As a last resort, uses the server's last RSA user, but only when the
                        // preference allows remembering usernames under the group policies.
                        Username = preference.IsRememberUsername(groupPolicies) ? Server?.ServerPreference?.LastRSAUser : null;
                    }
                }
            }
            Passcode = Server.ParametricPreference?.Passcode ?? null;
            IsRsaLogoVisible = authentication.SecurIdPasscodeAuthType == HorizonPasscodeAuthType.RSA;
            SetAuthHeadAndLabels();
            // Generated setters skip notification when a value is unchanged, so these raises make
            // the bindings refresh on every visit.
            RaisePropertyChanged(nameof(IsHideServerInfo));
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(ServerTrustState));
            RaisePropertyChanged(nameof(AuthHeader));
            RaisePropertyChanged(nameof(UsernameLabel));
            RaisePropertyChanged(nameof(PasscodeLabel));
            RaisePropertyChanged(nameof(IsRsaLogoVisible));
            RaisePropertyChanged(nameof(Username));
            RaisePropertyChanged(nameof(Passcode));
            RaisePropertyChanged(nameof(IsUserLocked));
            // Subscribed last so the assignments above don't trigger validation; username errors
            // appear only after later edits.
            PropertyChanged += UpdateErrors;
        }

        private void UpdateErrors(object sender, PropertyChangedEventArgs args)
        {
            // A username or label change resets the errors. If the label is empty, no errors are
            // set; otherwise an empty username gets one required-field message built from the
            // label. For example, label "ID" with an empty username yields one message formatted
            // with "ID".
            if (string.Equals(nameof(Username), args.PropertyName) || string.Equals(nameof(UsernameLabel), args.PropertyName))
            {
                UsernameErrors = null;
                if (string.IsNullOrEmpty(UsernameLabel))
                {
                    return;
                }
                if (string.IsNullOrEmpty(Username))
                {
                    UsernameErrors = new string[] { string.Format(Resources.CustomFieldRequired_Text, UsernameLabel) };
                    return;
                }
            }
            else if (string.Equals(nameof(Passcode), args.PropertyName))
            {
                // Passcode carries no NotifyCanExecuteChangedFor, so the command's enabled state
                // is refreshed here instead.
                LoginCommand.NotifyCanExecuteChanged();
            }
        }

        public SecurIdPasscodeAuthViewModel(
            IEventAggregator eventAggregator,
            IGroupPolicies groupPolicies,
            IPreference preference,
            IAntiKeyLoggerService antiKeyLoggerService)
        {
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            this.antiKeyLoggerService = antiKeyLoggerService;
        }
    }
}
