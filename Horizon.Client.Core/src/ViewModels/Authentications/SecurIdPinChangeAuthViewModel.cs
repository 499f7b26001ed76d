/*
 * Drives the PIN-change step of SecurID sign-in. On navigation it reads a server and an
 * authentication object from the navigation parameters and copies the error, header and PIN
 * read-only state into bindable properties; when the PIN is read-only, it shows the supplied PIN
 * as text. A handler registered in the constructor compares the two PIN entries on each change,
 * sets a mismatch error and re-evaluates the login command. Login submits both PINs, Cancel
 * disconnects without signing out, and both, like leaving the view, wipe the SecureString contents
 * and null the properties.
 */
using System;
using System.Security;
using System.Data;
using System.Windows;

using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;

using Prism.Regions;
using Prism.Mvvm;
using Prism.Commands;
using Prism.Events;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class SecurIdPinChangeAuthViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IGroupPolicies groupPolicies;

        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        [NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
        [ObservableProperty]
        private IServer server;

        [ObservableProperty]
        private string authHeader;
        
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        [ObservableProperty]
        private SecureString newPin;

        [ObservableProperty]
        private SecureString confirmPin;

        [ObservableProperty]
        private bool newPinBoxEnabled = true;
        [ObservableProperty]
        private string newPinOnBox;
        private IHorizonAuthentication authentication;

        private string error;

        [ObservableProperty]
        private bool isErrorFooterVisible;

        [ObservableProperty]
        private IAntiKeyLoggerService antiKeyLoggerService;

        [ObservableProperty]
        private string[] confirmPasswordErrors;

        /// <summary>
        /// Enabled only when both entries are non-empty as plain text and EqualsTo reports them
        /// equal; a null entry yields null from the conditional call, so it counts as empty.
        /// </summary>
        public bool CanLogin() =>
            !string.IsNullOrEmpty(NewPin?.ToPlainString()) &&
            !string.IsNullOrEmpty(ConfirmPin?.ToPlainString()) &&
            NewPin.EqualsTo(ConfirmPin);

        [RelayCommand(CanExecute = nameof(CanLogin))]
        private void Login()
        {
            // The command runs only after CanLogin held, so both PINs are non-null here.
            Server.SubmitSecurIdPinChange(NewPin, ConfirmPin);
            // Wiping the characters before dropping the references keeps the entered PIN from
            // lingering in the discarded instances.
            NewPin.Clear();
            ConfirmPin.Clear();
            // Assigning null raises change notifications, which re-run the mismatch check and
            // re-evaluate the login command.
            NewPin = null;
            ConfirmPin = null;
        }

        public Uri ServerUrl => Server?.Uri;

        public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        public string Error
        {
            get => error;
            set
            {
                // Visibility is decided from the policy-based footer text and the incoming value
                // before the value is stored.
                IsErrorFooterVisible = ErrorFooterHelper.IsVisible(ErrorFooterText, value);
                SetProperty(ref error, value);
            }
        }

        [RelayCommand]
        public void Cancel()
        {
            NewPin?.Clear();
            ConfirmPin?.Clear();
            NewPin = null;
            ConfirmPin = null;
            // Ends the connection attempt with signOut set to false.
            Server.Disconnect(signOut: false);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // The same instance is reused for every navigation request.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Resets all state so the next visit starts without stale PINs, errors or server.
            Error = string.Empty;
            Server = null;
            authentication = null;
            NewPin?.Clear();
            ConfirmPin?.Clear();
            NewPin = null;
            ConfirmPin = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");

            NewPin = null;
            ConfirmPin = null;

            // Going through the Error setter also updates footer visibility.
            Error = authentication.Error;
            AuthHeader = authentication.AuthHeader;
            NewPinBoxEnabled = !authentication.NewPinReadOnly;
            // A read-only PIN is shown as plain text in its own box instead of being typed.
            if (!NewPinBoxEnabled)
            {
                NewPinOnBox = authentication.NewPin.ToPlainString();
            }

            // Re-announces these properties so bindings refresh even where a setter saw no change;
            // raising the PIN names also runs the mismatch handler.
            RaisePropertyChanged(nameof(Error));
            RaisePropertyChanged(nameof(ConfirmPin));
            RaisePropertyChanged(nameof(NewPin));
            RaisePropertyChanged(nameof(NewPinBoxEnabled));
            RaisePropertyChanged(nameof(NewPinOnBox));
        }

        public SecurIdPinChangeAuthViewModel(IEventAggregator eventAggregator, IGroupPolicies groupPolicies, IAntiKeyLoggerService antiKeyLoggerService)
        {
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            // Writes the backing field directly, so no change notification is raised during
            // construction.
            this.antiKeyLoggerService = antiKeyLoggerService;
            // Runs on every property change but acts only for the two PIN properties, holding the
            // localized mismatch message as a one-element array or null when they match.
            this.PropertyChanged += (sender, args) =>
            {
                if (string.Equals(nameof(NewPin), args.PropertyName) ||
                    string.Equals(nameof(ConfirmPin), args.PropertyName))
                {
                    if (!NewPin.EqualsTo(ConfirmPin))
                    {
                        ConfirmPasswordErrors = new[] { Assets.Resources.ChangePin_NotMatch };
                    }
                    else
                    {
                        ConfirmPasswordErrors = null;
                    }
                    LoginCommand.NotifyCanExecuteChanged();
                }
            };
        }
    }
}
