/*
 * Drives a Windows username, password and domain login screen. On navigation it takes a server and
 * an authentication request and fills the fields from group policies, a parametric or
 * remembered-lock preference, the request itself, or remembered values. It then validates the
 * username against the domain list and either submits at once or waits for the user. Login hands
 * the credentials to the server and can cache them through the save-password service. UpdateErrors
 * listens to this object's own PropertyChanged only between the end of OnNavigatedTo and
 * OnNavigatedFrom, so edits are checked live only while the screen is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Security;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Regions;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Horizon.Client.SDK.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Horizon.Client.ViewModels.Authentications
{
    public partial class WindowsPasswordAuthViewModel : ViewModelBase, INavigationAware, IErrorFooterViewModel
    {
        private readonly IApplication app;
        private readonly IEventAggregator eventAggregator;
        private readonly IPreference preference;
        private readonly ISavePasswordService savePasswordService;
        private readonly IGroupPolicies groupPolicies;
        /// <summary>
        /// Tag passed to CacheCredential when biometrics is supported; otherwise null is passed.
        /// </summary>
        private readonly string BIOMetricsType = "BIO";

        /// <summary>
        /// Cleared at the start of InitializeAuthenticationInfo and set at its end; UpdateErrors
        /// shows a failed CheckUsernameAndDomain message only while this is true.
        /// </summary>
        private bool initAuthInfoDone = false;
        /// <summary>
        /// These three record whether the preference passed to InitializeAuthenticationInfo gave a
        /// non-blank user name, a non-null password and a non-blank domain; OnNavigatedTo treats
        /// such fields as already filled when deciding on an automatic login.
        /// </summary>
        private bool isUserFromParametric;
        private bool isPasswordFromParametric;
        private bool isDomainFromParametric;
        /// <summary>
        /// True only from the end of OnNavigatedTo until OnNavigatedFrom. CheckUsernameAndDomain
        /// uses it to tell the first pass, where it may prefix the username with the domain, from
        /// later edits, where it may reset or clear the domain.
        /// </summary>
        private bool isAuthScreenLoaded;
        private bool isSavePasswordSupported;

        /// <summary>
        /// Backing list for DomainsDisplay; it can hold extra entries that CheckUsernameAndDomain
        /// adds for domains outside the server list.
        /// </summary>
        private ObservableCollection<string> domainsDisplay;

        // ServerUrl and ServerTrustState has to be updated when Server changes
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ServerUrl))]
        [NotifyPropertyChangedFor(nameof(ServerTrustState))]
        private IServer server;

        /// <summary>
        /// Much of the class reads this field directly, and OnServerChanged nulls it without a
        /// change notification.
        /// </summary>
        [ObservableProperty] private Horizon.Client.SDK.IHorizonAuthentication authentication;

        // Updating Username has to trigger CanExecute of LoginCommand to update "IsEnabled" state of Login Button
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        [NotifyPropertyChangedFor(nameof(DomainDisplay))]
        [NotifyPropertyChangedFor(nameof(IsDomainEnabled))]
        private string username;

        /// <summary>
        /// When this is replaced, OnPasswordChanging wipes the previous SecureString.
        /// </summary>
        [ObservableProperty] private SecureString password;
        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(DomainDisplay))]
        private string domain;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsErrorFooterVisible))]
        private string error;

        [ObservableProperty] private bool isUserLocked;
        [ObservableProperty] private bool isPasswordLocked;
        [ObservableProperty] private bool isDomainLocked;
        [ObservableProperty] private bool isDomainVisible;
        /// <summary>
        /// Null means no username problem; CanLogin requires it to be null.
        /// </summary>
        [ObservableProperty] private string[] usernameErrors;

        // Updating IsShowingBiometricsAuthentication has to trigger CanExecute of LoginCommand to update "IsEnabled" state of Login Button
        [ObservableProperty]
        [NotifyCanExecuteChangedFor(nameof(LoginCommand))]
        private bool isShowingBiometricsAuthentication;

        [ObservableProperty] private bool isSavePasswordVisible;
        [ObservableProperty] private bool savePasswordEnabled;
        [ObservableProperty] private bool isBiometricAuthSupported;
        [ObservableProperty] private string savePasswordText;
        [ObservableProperty] private IAntiKeyLoggerService antiKeyLoggerService;

        [RelayCommand]
        public void SavePasswordChanged()
        {
            // With biometrics, toggling does not take effect directly: the prompt's result sets
            // both SavePasswordEnabled and the server preference.
            // IsShowingBiometricsAuthentication disables Login until the callback, which is
            // applied through app.Invoke, resets it.
            if (IsBiometricAuthSupported)
            {
                IsShowingBiometricsAuthentication = true;
                savePasswordService.PromptBiometricsAuth(bioAuthResult =>
                    app.Invoke(() =>
                    {
                        IsShowingBiometricsAuthentication = false;
                        SavePasswordEnabled = bioAuthResult == BiometricsAuthenticationResult.Success;
                        Server.ServerPreference.SavePassword = bioAuthResult == BiometricsAuthenticationResult.Success;
                    }));
            }
            else
            {
                // Without biometrics, the checkbox value is copied straight into the server
                // preference.
                Server.ServerPreference.SavePassword = SavePasswordEnabled;
            }
        }

        public Uri ServerUrl => Server?.Uri;

        public HorizonCertificateState ServerTrustState => Server?.ServerTrustState ?? HorizonCertificateState.Unknown;

        /// <summary>
        /// Falls back to IListExtensions.OrEmpty when there is no authentication; callers use Any,
        /// Count and First on it without a null check.
        /// </summary>
        private IList<string> Domains => authentication?.Domains ?? IListExtensions.OrEmpty<string>(null);

        public string DomainDisplay
        {
            // Prefers the list's own spelling of the current domain: with Domains ["CORP","LAB"]
            // and domain "corp", the entry CompareNoCase matches ("CORP") is shown. An unmatched
            // domain is shown as is, and a null domain shows the first list entry.
            get => Domains.FirstOrDefault(d => d.CompareNoCase(domain) == 0) ?? domain ?? Domains.FirstOrDefault();
            // Writes the domain field through SetProperty, which notifies DomainDisplay rather
            // than Domain.
            set => SetProperty(ref domain, value);
        }

        public ObservableCollection<string> DomainsDisplay
        {
            // Built from Domains on first read; InitializeAuthenticationInfo replaces it with a
            // fresh copy.
            get => domainsDisplay ??= new ObservableCollection<string>(Domains);
            set => SetProperty(ref domainsDisplay, value);
        }

        // Domain-qualified and UPN usernames should not have domain name editable
        public bool IsDomainEnabled => !IsDomainLocked && Username?.IsSAMAccountName() != true && Username?.IsUserPrincipalName() != true;

        public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

        public string ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);
        public bool IsErrorFooterVisible => ErrorFooterHelper.IsVisible(ErrorFooterText, Error);

        [RelayCommand]
        public void Cancel()
        {
            // Dropping the password first wipes the old SecureString through OnPasswordChanging
            // before the login is cancelled.
            Password = null;
            Server.CancelLogin(authentication.IsReAuthentication);
        }

        public bool CanLogin()
            => UsernameErrors == null &&
               !string.IsNullOrEmpty(Username) &&
               !string.IsNullOrEmpty(Password?.ToPlainString()) &&
               IsShowingBiometricsAuthentication == false;

        [RelayCommand(CanExecute = nameof(CanLogin))]
        public void Login()
        {
            // These locals hide the username and domain fields; only the parsed domain is used.
            string username;
            string domain;

            if (Authentication != null)
            {
                // Username is always sent whole. The domain argument is the one
                // ParseSAMAccountName outputs, null for a principal name, or otherwise the Domain
                // property.
                if (Username.ParseSAMAccountName(out username, out domain))
                {
                    server.SubmitWindowsPassword(Username, Password, domain);
                }
                else if (Username.IsUserPrincipalName())
                {
                    server.SubmitWindowsPassword(Username, Password, null);
                }
                else
                {
                    server.SubmitWindowsPassword(Username, Password, Domain);
                }

                // Caching uses the Domain property in all three cases and adds the biometrics tag
                // when biometrics is supported.
                if (SavePasswordEnabled)
                {
                    savePasswordService.CacheCredential(Username, Password, Domain, isBiometricAuthSupported ? BIOMetricsType : null);
                }
            }

            // These resets run even when Authentication is null: the password is dropped, the
            // username is kept only if the remember-username preference allows, and the error is
            // cleared.
            Password = null;

            if (!preference.IsRememberUsername(groupPolicies))
            {
                Username = null;
            }

            Error = null;
        }

        /// <summary>
        /// Call-back for <see cref="INavigationAware.IsNavigationTarget"/>
        /// </summary>
        /// <param name="navigationContext"></param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext) => true;

        /// <summary>
        /// Call-back for <see cref="INavigationAware.OnNavigatedFrom"/>
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Setting the flag and unsubscribing first keeps the resets below from running
            // UpdateErrors. Clearing Server also runs OnServerChanged, which nulls username,
            // password and domain.
            isAuthScreenLoaded = false;
            this.PropertyChanged -= UpdateErrors;
            UsernameErrors = null;
            // A read-only SecureString cannot be cleared, so it is only dropped.
            if (Password?.IsReadOnly() == false)
            {
                Password.Clear();
            }

            Password = null;
            Authentication = null;
            Server = null;
        }

        /// <summary>
        /// Call-back for <see cref="INavigationAware.OnNavigatedTo"/>
        /// </summary>
        /// <param name="navigationContext"></param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Order matters: setting Server runs OnServerChanged, which nulls the authentication
            // field, so Authentication has to be assigned after it.
            Server = navigationContext.Parameters.GetValue<IServer>("Server");
            Authentication = navigationContext.Parameters.GetValue<Horizon.Client.SDK.IHorizonAuthentication>("Authentication");

            // IsHideServerInfo depends on Server but is not among Server's generated
            // notifications, so it is raised here.
            RaisePropertyChanged(nameof(IsHideServerInfo));

            // The parametric preference wins; the remembered-lock preference is used only when the
            // server has none.
            InitializeAuthenticationInfo(Server.ParametricPreference ?? Server.RememberedLockPreference);

            var isReAuthentication = authentication?.IsReAuthentication == true;
            var isUserAvailable = IsUserLocked || isUserFromParametric;
            var isPasswordAvailable = IsPasswordLocked || isPasswordFromParametric;
            // A domain also counts as available when the username already contains one.
            var isDomainAvailable = IsDomainLocked || isDomainFromParametric || Username?.ContainsDomain() == true;

            // CheckUsernameAndDomain runs first in every case, so its side effects (setting Error
            // and Domain, possibly prefixing Username) happen even when no login follows. An
            // automatic login needs valid input, all three fields locked or parametric, no server
            // error, and no re-authentication.
            if (CheckUsernameAndDomain(out var error) && isUserAvailable && isPasswordAvailable && isDomainAvailable &&
                string.IsNullOrEmpty(authentication.Error) && !isReAuthentication)
            {
                Login();
            }
            else if (string.IsNullOrEmpty(authentication.Error) && !string.IsNullOrEmpty(error))
            {
                UsernameErrors = new[] { error };
            }

            // Error was just copied from the authentication's error by CheckUsernameAndDomain, or
            // cleared by an automatic Login. After a failure, the password and any saved or cached
            // credential are discarded.
            if (Error != null)
            {
                Password = null;

                if (SavePasswordEnabled)
                {
                    savePasswordService.RemoveSavedCredential(server);
                    savePasswordService.ClearCachedCredential();
                }
            }

            // With biometrics, saving starts off on every visit; the user has to toggle it, which
            // runs the prompt in SavePasswordChanged.
            if (isBiometricAuthSupported)
            {
                Server.ServerPreference.SavePassword = false;
                SavePasswordEnabled = false;
            }

            // A saved credential is kept only while saving stays enabled.
            if (!SavePasswordEnabled)
            {
                savePasswordService.RemoveSavedCredential(Server);
            }

            isAuthScreenLoaded = true;

            // This check runs after any validation message above and overrides it.
            if (Username.IsValidKioskUsername())
            {
                UsernameErrors = new[] { Resources.CannotStartWithCM_Error };
            }

            // Refreshes the Login button for all the values set above. Subscribing last keeps
            // those assignments out of UpdateErrors, and the matching removal in OnNavigatedFrom
            // prevents a second handler on the next visit.
            LoginCommand.NotifyCanExecuteChanged();
            this.PropertyChanged += UpdateErrors;
        }

        /// <summary>
        /// Checks the username in order: empty, then the kiosk rule, then CheckUsernameAndDomain. A
        /// failed domain check is shown only after initialization has finished.
        /// </summary>
        private void UpdateErrors(object sender, PropertyChangedEventArgs args)
        {
            if (string.Equals(nameof(Username), args.PropertyName))
            {
                if (string.IsNullOrEmpty(Username))
                {
                    UsernameErrors = new[] { Resources.UsernameRequired_Text };
                }
                else if (Username.IsValidKioskUsername())
                {
                    UsernameErrors = new[] { Resources.CannotStartWithCM_Error };
                }
                else if (CheckUsernameAndDomain(out var error))
                {
                    UsernameErrors = null;
                }
                else if (initAuthInfoDone)
                {
                    UsernameErrors = new[] { error };
                }
            }
            else if (string.Equals(nameof(Password), args.PropertyName))
            {
                // Password has no NotifyCanExecuteChangedFor attribute, so Login's enabled state
                // is refreshed here.
                LoginCommand.NotifyCanExecuteChanged();
            }
        }

        public WindowsPasswordAuthViewModel(IApplication app,
            IAntiKeyLoggerService antiKeyLoggerService,
            IEventAggregator eventAggregator,
            IGroupPolicies groupPolicies,
            IPreference preference,
            ISavePasswordService savePasswordService)
        {
            this.app = app;
            // Writes the generated property's backing field directly, so no change notification is
            // raised.
            this.antiKeyLoggerService = antiKeyLoggerService;
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.preference = preference;
            this.savePasswordService = savePasswordService;
        }

        partial void OnServerChanged(IServer value)
        {
            // The authentication field is nulled silently. Username, Password and Domain go
            // through their properties, so listeners are notified and the old password is wiped.
            authentication = null;
            Username = null;
            Password = null;
            Domain = null;
        }

        partial void OnPasswordChanging(SecureString value)
        {
            // Runs before the new value is stored. The old SecureString is wiped unless it is the
            // same instance or read-only. This is why prefilled passwords are assigned as copies,
            // so the policy or preference originals are not wiped later.
            if (!ReferenceEquals(Password, value))
            {
                if (Password?.IsReadOnly() == false)
                {
                    Password.Clear();
                }
            }
        }

        private void InitializeAuthenticationInfo(IParametricPreference parametricPreference)
        {
            // Password order: group policy (locked), then parametric, then none (unlocked). A
            // partner-app credential locks the field in any case.
            initAuthInfoDone = false;

            isUserFromParametric = !string.IsNullOrWhiteSpace(parametricPreference?.UserName);
            isPasswordFromParametric = parametricPreference?.Password != null;
            isDomainFromParametric = !string.IsNullOrWhiteSpace(parametricPreference?.DomainName);

            if (groupPolicies.Password != null)
            {
                // Prefill password from GP
                IsPasswordLocked = true;
                Password = groupPolicies.Password?.Copy();
            }
            else if (parametricPreference?.Password != null)
            {
                Password = parametricPreference?.Password?.Copy();
            }
            else
            {
                IsPasswordLocked = false;
            }

            if (authentication.HasPartnerAppCredential)
            {
                IsPasswordLocked = true;
            }

            // The domain list is copied only after the password is set; its contents come from the
            // current authentication.
            if (Domains is not null)
            {
                DomainsDisplay = new ObservableCollection<string>(Domains);
            }

            IsDomainVisible = !authentication.HideDomainList;

            IsUserLocked = authentication.UserReadonly;
            // The domain is locked from the request only when the user is read-only and this is a
            // re-authentication.
            IsDomainLocked = IsUserLocked && authentication.IsReAuthentication;

            // For a read-only user, the domain comes from the request if locked, then group policy
            // (which locks it), then the parametric value, then the remembered last domain if the
            // list is visible and contains it.
            if (IsUserLocked)
            {
                Username = authentication.User;

                if (IsDomainLocked)
                {
                    Domain = authentication.Domain;
                }
                else if (!string.IsNullOrEmpty(groupPolicies.DomainName))
                {
                    IsDomainLocked = true;
                    Domain = groupPolicies.DomainName;
                }
                else if (!string.IsNullOrWhiteSpace(parametricPreference?.DomainName))
                {
                    Domain = parametricPreference?.DomainName;
                }
                else if (preference.IsRememberDomain(groupPolicies))
                {
                    var lastDomain = server?.ServerPreference?.LastDomain;

                    if (IsDomainVisible && lastDomain != null && Domains.Any() && Domains.Any(x => x.CompareNoCase(lastDomain) == 0))
                    {
                        Domain = lastDomain;
                    }
                }
            }
            else
            {
                // Otherwise the domain comes from group policy (locked) or the parametric value,
                // and the user from group policy (locked) or the parametric value.
                if (!string.IsNullOrEmpty(groupPolicies.DomainName))
                {
                    IsDomainLocked = true;
                    Domain = groupPolicies.DomainName;
                }
                else if (!string.IsNullOrEmpty(parametricPreference?.DomainName))
                {
                    Domain = parametricPreference?.DomainName;
                }

                if (!string.IsNullOrEmpty(groupPolicies.UserName))
                {
                    IsUserLocked = true;
                    Username = groupPolicies.UserName;
                }
                else if (isUserFromParametric)
                {
                    // After a server error, a parametric user name is applied again only if that
                    // preference locks it. It is locked only when a non-empty name ends up in
                    // Username.
                    if ((!string.IsNullOrEmpty(authentication.Error) && parametricPreference.LockUserName == true) ||
                        string.IsNullOrEmpty(authentication.Error))
                    {
                        Username = parametricPreference?.UserName;
                    }

                    if (!string.IsNullOrEmpty(Username))
                    {
                        IsUserLocked = parametricPreference?.LockUserName == true;
                    }
                }
            }

            // The remembered last username is used only when nothing else supplied or locked one.
            if (!IsUserLocked && !isUserFromParametric && Username == null)
            {
                var lastUsername = preference.IsRememberUsername(groupPolicies) ? Server?.ServerPreference?.LastUsername : null;
                Username = lastUsername;
            }

            if (!IsDomainLocked && !isDomainFromParametric && preference.IsRememberDomain(groupPolicies))
            {
                var lastDomain = server?.ServerPreference?.LastDomain;

                // The remembered domain fills only a still-empty Domain, and only when the visible
                // list contains it.
                if (IsDomainVisible && lastDomain != null && Domains.Any() && Domains.Any(x => x.CompareNoCase(lastDomain) == 0) && Domain == null)
                {
                    Domain = lastDomain;
                }
            }

            isSavePasswordSupported = savePasswordService.SavePasswordSupported(authentication.CredentialCacheTimeout, ServerTrustState);
            IsBiometricAuthSupported = savePasswordService.BioMetricsAuthSupported(authentication.BiometricsCacheTimeout, ServerTrustState);
            SavePasswordText = isBiometricAuthSupported ? Resources.SavePassword_EnableTouchIdText : Resources.SavePassword_SavePasswordText;

            IsSavePasswordVisible = isSavePasswordSupported || isBiometricAuthSupported;
            // Saving is enabled only if the option is visible and the server preference already
            // says to save.
            SavePasswordEnabled = IsSavePasswordVisible && server.ServerPreference.SavePassword;

            initAuthInfoDone = true;
        }

        /// <summary>
        /// Validate Username and Domain before login
        /// </summary>
        /// <returns></returns>
        private bool CheckUsernameAndDomain(out string error)
        {
            // Check whether domain is within potential domain list and Username is valid and matches the rule
            var result = true;
            error = null;
            Error = error = authentication?.Error;

            if (string.IsNullOrEmpty(Username))
            {
                result = false;
            }

            // A principal name carries its own domain, so the domain box is locked only when the
            // user is locked.
            if (Username.IsUserPrincipalName())
            {
                // User principal name CANNOT contain domain name, trying to lock domain box
                if (!IsDomainLocked) IsDomainLocked = IsUserLocked;
            }
            else if (Username.ParseSAMAccountName(out _, out var domainName))
            {
                // Username contains domain name, parse it
                if (!IsDomainLocked)
                {
                    // The domain taken from a qualified username replaces Domain unless the domain
                    // is locked.
                    Domain = domainName;

                    // Lock domain drop down if User name is locked
                    IsDomainLocked = IsUserLocked;
                }

                // With more than one server domain, both Domain and the parsed domain must be in
                // the list. Example: Domains ["CORP","LAB"], an unlocked username with domain part
                // "TEST" sets Domain to "TEST", which is not found, so the error names "TEST".
                if (Domains.Any() && (!Domains.Any(x => x.CompareNoCase(Domain) == 0) || !Domains.Any(x => x.CompareNoCase(domainName) == 0)) && Domains.Count > 1)
                {
                    error = IsDomainLocked ? string.Format(Resources.DomainNotInDomainList_Error, Domain) : string.Format(Resources.DomainNotInDomainList_Error, domainName);
                    result = false;
                }
            }
            else if (Domains.Count > 1)
            {
                // Plain username with several domains: a Domain outside the list fails. It is
                // cleared when the list is hidden and the screen is loaded.
                if (!string.IsNullOrWhiteSpace(Domain) && !Domains.Any(x => x.CompareNoCase(Domain) == 0))
                {
                    error = string.Format(Resources.DomainNotInDomainList_Error, Domain);

                    if (!isDomainVisible && isAuthScreenLoaded)
                    {
                        Domain = null;
                    }

                    result = false;
                }
                else if (string.IsNullOrEmpty(Domain) || !isDomainVisible)
                {
                    // Policy says show domain list but no specified domain or hide domain list
                    if (!IsDomainVisible)
                    {
                        // hide domain list
                        if (!string.IsNullOrEmpty(Username) && !Username.ContainsDomain() && !isUserLocked)
                        {
                            error = string.Format(Resources.DomainNotSpecified_Error);
                            result = false;
                        }
                    }
                    else
                    {
                        // Use last logged domain or first domain in Domain List
                        if (preference.IsRememberDomain(groupPolicies))
                        {
                            Domain = Domains.FirstOrDefault(d => d.CompareNoCase(server?.ServerPreference?.LastDomain) == 0) ?? Domains.First();
                        }
                        else
                        {
                            Domain = Domains.First();
                        }
                    }
                }

                // Only on the first pass, with a hidden list and user and domain both locked or
                // parametric, the domain is folded into the username; for example, Domain "CORP"
                // and Username "alice" become "CORP\alice".
                if (!IsDomainVisible && !isAuthScreenLoaded && (IsUserLocked || isUserFromParametric) && (IsDomainLocked || isDomainFromParametric) &&
                    (Domain.IsValidDomain() && !string.IsNullOrEmpty(Username) && !Username.IsSAMAccountName() && !Username.IsUserPrincipalName()))
                {
                    Username = Domain + "\\" + Username;
                }
            }
            else if (Domains.Count == 1)
            {
                if (string.IsNullOrEmpty(Domain))
                {
                    // With a single server domain, an empty Domain defaults to it.
                    Domain = Domains.FirstOrDefault();
                }

                if (!IsDomainVisible && !isAuthScreenLoaded && (IsUserLocked || isUserFromParametric) && (IsDomainLocked || isDomainFromParametric) &&
                    (Domain.IsValidDomain() && !string.IsNullOrEmpty(Username) && !Username.IsSAMAccountName() && !Username.IsUserPrincipalName()))
                {
                    Username = Domain + "\\" + Username;
                }
            }
            else
            {
                // With an empty domain list, a plain username fails without a message of its own.
                result = false;
            }

            if (Domains.Any() && Domain != null)
            {
                // A domain outside the server list is added once to DomainsDisplay so it can still
                // be shown.
                if (!Domains.Any(x => x.CompareNoCase(Domain) == 0) && !DomainsDisplay.Any(x => x.CompareNoCase(Domain) == 0))
                {
                    DomainsDisplay.Add(Domain);
                }

                if (isAuthScreenLoaded && !isDomainLocked)
                {
                    // Once the screen is loaded and the domain is unlocked, a domain outside the
                    // list is replaced by the first server domain unless the username is
                    // domain-qualified, and the error is cleared. The entry added above stays in
                    // DomainsDisplay.
                    if (!Username.IsSAMAccountName())
                    {
                        if (!Domains.Any(x => x.CompareNoCase(Domain) == 0))
                        {
                            Domain = Domains.FirstOrDefault();
                            error = null;
                        }
                    }
                }

                // Raised whenever domains exist and Domain is set, even when nothing was added.
                RaisePropertyChanged(nameof(DomainsDisplay));
            }

            return result;
        }
    }
}
