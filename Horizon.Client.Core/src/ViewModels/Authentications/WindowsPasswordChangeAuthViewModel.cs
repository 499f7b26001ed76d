/*
 * Backs the Windows password-change step of authentication. On navigation it takes the
 * authentication and server from the navigation parameters, shows the user name and any error, and
 * removes saved and cached credentials when the server preference saves passwords. A
 * PropertyChanged handler sets a mismatch error on the confirmation field and re-evaluates the
 * login command whenever a password changes. Login submits the change to the server, then wipes
 * and drops all three passwords; leaving the view does the same and forgets the server and
 * authentication.
 */
using System;
using System.CodeDom.Compiler;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Diagnostics.CodeAnalysis;
using System.Security;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class WindowsPasswordChangeAuthViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IEventAggregator eventAggregator;
        private readonly ISavePasswordService savePasswordService;
        private readonly IGroupPolicies groupPolicies;

        private DelegateCommand cancelCommand;

        private IServer server;
        private IHorizonAuthentication authentication;

        private SecureString oldPassword;
        private SecureString newPassword;
        private SecureString confirmPassword;

        [ObservableProperty]
        private IAntiKeyLoggerService antiKeyLoggerService;

        [ObservableProperty]
        private string[] confirmPasswordErrors;

        private string error;
        private string username;

        private bool isErrorFooterVisible;

        public WindowsPasswordChangeAuthViewModel(IEventAggregator eventAggregator, IGroupPolicies groupPolicies, IAntiKeyLoggerService antiKeyLoggerService, ISavePasswordService savePasswordService)
        {
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.savePasswordService = savePasswordService;
            this.antiKeyLoggerService = antiKeyLoggerService;

            // Subscribed to this view model's own PropertyChanged, so it runs after each
            // SetProperty that changes a value. New or confirmation changes re-check the match and
            // update ConfirmPasswordErrors, while old-password changes only refresh LoginCommand,
            // which is generated from the RelayCommand on Login.
            PropertyChanged += (sender, args) =>
            {
                if (string.Equals(nameof(NewPassword), args.PropertyName) ||
                    string.Equals(nameof(ConfirmPassword), args.PropertyName))
                {
                    if (!NewPassword.EqualsTo(ConfirmPassword))
                    {
                        ConfirmPasswordErrors = [Resources.ChangePassword_NotMatch];
                    }
                    else
                    {
                        ConfirmPasswordErrors = null;
                    }

                    LoginCommand.NotifyCanExecuteChanged();
                }
                else if (string.Equals(nameof(OldPassword), args.PropertyName))
                {
                    LoginCommand.NotifyCanExecuteChanged();
                }
            };
        }

        public SecureString OldPassword
        {
            get { return oldPassword; }
            set
            {
                SetProperty(ref oldPassword, value);
            }
        }

        public SecureString NewPassword
        {
            get
            {
                return newPassword;
            }
            set
            {
                SetProperty(ref newPassword, value);
            }
        }

        public SecureString ConfirmPassword
        {
            get
            {
                return confirmPassword;
            }
            set
            {
                SetProperty(ref confirmPassword, value);
            }
        }

        public string Error
        {
            get { return error; }
            set
            {
                // Visibility is computed from the incoming value before the field is stored, so
                // IsErrorFooterVisible changes before Error does.
                IsErrorFooterVisible = ErrorFooterHelper.IsVisible(ErrorFooterText, value);
                SetProperty(ref error, value);
            }
        }

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

        public bool IsErrorFooterVisible
        {
            get { return isErrorFooterVisible; }
            set { SetProperty(ref isErrorFooterVisible, value); }
        }

        /// <summary>
        /// Throws while no server is set, that is before OnNavigatedTo or after OnNavigatedFrom;
        /// OnNavigatedTo raises its change notification only after assigning server.
        /// </summary>
        public Uri ServerUrl => server?.Uri ?? throw new InvalidOperationException();

        public bool IsHideServerInfo => server?.IsHideServerInfo ?? false;

        public string Username
        {
            get { return username; }
            set
            {
                SetProperty(ref username, value);
            }
        }

        public DelegateCommand CancelCommand => cancelCommand ??= new DelegateCommand(() =>
        {
            server?.Disconnect(false);
        });

        /// <summary>
        /// ToPlainString turns each password into a regular string for the emptiness check; a null
        /// password yields null, so the command stays disabled until all three are filled.
        /// </summary>
        public bool CanLogin() =>
            !string.IsNullOrEmpty(OldPassword?.ToPlainString()) &&
            !string.IsNullOrEmpty(NewPassword?.ToPlainString()) &&
            !string.IsNullOrEmpty(ConfirmPassword?.ToPlainString()) &&
            NewPassword.EqualsTo(ConfirmPassword);

        [RelayCommand(CanExecute = nameof(CanLogin))]
        private void Login()
        {
            // Submits first, then clears each SecureString's contents and sets the property to
            // null. Each null assignment raises PropertyChanged, so CanLogin is re-evaluated and
            // the command becomes disabled.
            Login(OldPassword, NewPassword, ConfirmPassword);

            OldPassword?.Clear();
            OldPassword = null;

            NewPassword?.Clear();
            NewPassword = null;

            ConfirmPassword?.Clear();
            ConfirmPassword = null;
        }

        private void Login(SecureString oldPassword, SecureString newPassword, SecureString confirmPassword)
        {
            // Without both from OnNavigatedTo nothing is submitted, though the caller still wipes
            // the passwords.
            if (authentication is null || server is null)
            {
                return;
            }

            server.SubmitWindowsPasswordChange(Username, oldPassword, newPassword, confirmPassword);
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        /// <summary>
        /// Wipes each password's contents before dropping it, and resets Error, which recomputes
        /// footer visibility. It then forgets server and authentication, so ServerUrl throws until
        /// the next OnNavigatedTo.
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            OldPassword?.Clear();
            NewPassword?.Clear();
            ConfirmPassword?.Clear();

            OldPassword = null;
            NewPassword = null;
            ConfirmPassword = null;

            Error = string.Empty;
            ConfirmPasswordErrors = null;
            authentication = null;
            server = null;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
            server = navigationContext.Parameters.GetValue<IServer>("Server");

            RaisePropertyChanged(nameof(ServerUrl));
            RaisePropertyChanged(nameof(IsHideServerInfo));

            Username = authentication?.User;

            OldPassword?.Clear();
            OldPassword = null;

            NewPassword?.Clear();
            NewPassword = null;

            ConfirmPassword?.Clear();
            ConfirmPassword = null;

            Error = authentication?.Error;

            // When the server's preference is to save passwords, both the stored credential for
            // this server and the cached one are removed on entering this view.
            if (server.ServerPreference.SavePassword)
            {
                savePasswordService.RemoveSavedCredential(server);
                savePasswordService.ClearCachedCredential();
            }
        }
    }
}
