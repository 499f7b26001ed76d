/*
 * Drives the page where the user picks an anonymous account for a server login. Prism navigation
 * delivers the authentication request and server to OnNavigatedTo, which builds the account list,
 * preselects the remembered user, the server default or a policy-supplied account, and may call
 * Login straight away. Otherwise the view calls the Login or Cancel commands. OnNavigatedFrom
 * clears all of this state, and IsNavigationTarget returning true lets Prism reuse the instance
 * for the next request.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Prism.Events;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Authentications;

public partial class AnonymousLoginViewModel(IEventAggregator eventAggregator, IGroupPolicies groupPolicies)
    : ViewModelBase, INavigationAware, IErrorFooterViewModel
{
    /// <summary>
    /// Null while no request is active; the LastAnonymousUser setter and ServerTrustState test this
    /// field rather than the server.
    /// </summary>
    IHorizonAuthentication? authentication;
    /// <summary>
    /// Name chosen in OnNavigatedTo for preselection; it is read only there to find the matching
    /// entry.
    /// </summary>
    string? account;
    IList<string>? accounts;
    UserNameViewModel? selectedAccount;
    IList<UserNameViewModel>? anonymousAccounts;
    string? error;
    bool isErrorFooterVisible;
    bool alwaysUseThisAccount;

    [ObservableProperty]
    ObservableCollection<string>? accountList;

    [ObservableProperty]
    string? defaultAccount;

    /// <summary>
    /// Setting the server raises change notifications for the three server-derived properties
    /// below, so the view refreshes them together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ServerUrl))]
    [NotifyPropertyChangedFor(nameof(ServerTrustState))]
    [NotifyPropertyChangedFor(nameof(IsHideServerInfo))]
    IServer? server;

    public Uri? ServerUrl => Server?.Uri;
    public bool IsHideServerInfo => Server?.IsHideServerInfo ?? false;

    /// <summary>
    /// Reports Trusted while no request is active, so a read after OnNavigatedFrom, when Server is
    /// null, does not dereference null.
    /// </summary>
    public HorizonCertificateState ServerTrustState => authentication is null ? HorizonCertificateState.Trusted : Server!.ServerTrustState;
    public string? ErrorFooterText => ErrorFooterHelper.GetText(groupPolicies);

    public string? Error
    {
        get => error;
        set
        {
            // Footer visibility is computed from the policy footer text and the new error before
            // the error itself is stored.
            IsErrorFooterVisible = ErrorFooterHelper.IsVisible(ErrorFooterText, value);
            SetProperty(ref error, value);
        }
    }

    public bool IsErrorFooterVisible
    {
        get => isErrorFooterVisible;
        set => SetProperty(ref isErrorFooterVisible, value);
    }

    public UserNameViewModel? SelectedAccount
    {
        get => selectedAccount;
        set => SetProperty(ref selectedAccount, value);
    }

    public IList<UserNameViewModel>? AnonymousAccounts => anonymousAccounts;

    public bool AlwaysUseThisAccount
    {
        get => alwaysUseThisAccount;
        set => SetProperty(ref alwaysUseThisAccount, value);
    }

    public string? LastAnonymousUser
    {
        get => Server?.ServerPreference.LastAnonymousUser;
        set
        {
            // Writes are ignored once the page has been left, so the stored preference is not
            // overwritten then.
            if (authentication is null) return;
            Server!.ServerPreference.LastAnonymousUser = value;
        }
    }

    [RelayCommand]
    public void Cancel()
    {
        Server!.CancelLogin(authentication!.IsReAuthentication);
    }

    [RelayCommand]
    public void Login()
    {
        // A ticked box stores AnonymousPrompt as false, which OnNavigatedTo reads back as
        // AlwaysUseThisAccount on the next visit.
        Server!.ServerPreference.AnonymousPrompt = !AlwaysUseThisAccount;
        Server!.SubmitAnonymousLogin(SelectedAccount!.UserName);
        // The remembered name is the first choice for preselection on the next visit.
        LastAnonymousUser = SelectedAccount!.UserName;
    }

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
        // Authentication is cleared before Server so that the notifications raised by clearing
        // Server find ServerTrustState returning Trusted rather than reading a null server.
        authentication = null!;
        Server = null!;

        accounts = null!;
        AccountList = null;
        DefaultAccount = null;

        SelectedAccount = null;
        anonymousAccounts?.Clear();
        anonymousAccounts = null;

        Error = string.Empty;
        AlwaysUseThisAccount = false;

        account = null!;
    }

    private void CreateAnonymousAccounts()
    {
        // populate
        anonymousAccounts = [];
        foreach (var account in accounts!)
        {
            // The default flag uses an ordinal, case-sensitive Equals, while selection in
            // OnNavigatedTo matches names case-insensitively.
            anonymousAccounts.Add(new UserNameViewModel(account, account.Equals(defaultAccount)));
        }
        RaisePropertyChanged(nameof(AnonymousAccounts));
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // Both parameters are expected; authentication is dereferenced below without a null check.
        authentication = navigationContext.Parameters.GetValue<IHorizonAuthentication>("Authentication");
        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        accounts = authentication.AnonymousAccounts;
        AccountList = new ObservableCollection<string>(accounts);

        var param = server?.ParametricPreference;

        // Without a server the comparison is null == false, which is false.
        AlwaysUseThisAccount = server?.ServerPreference.AnonymousPrompt == false;
        DefaultAccount = authentication.AnonymousDefaultAccount;

        // Order of preference is the remembered user, then the server default, then the first
        // account; First throws if the list is empty.
        account = LastAnonymousUser ?? defaultAccount ?? accounts.First();

        // Apply unauthenticated access account preference if provided
        var unauthenticatedAccessAccount = !string.IsNullOrEmpty(groupPolicies.UnauthenticatedAccessAccount) ? groupPolicies.UnauthenticatedAccessAccount : param?.UnauthenticatedAccessAccount;
        // The policy value takes precedence over the server's parametric preference. It applies
        // only when non-empty and offered: with accounts [a, b], a remembered and policy account
        // b, b is selected and logged in automatically.
        var shouldApplyAccountPrefrence = !string.IsNullOrEmpty(unauthenticatedAccessAccount) && accounts.Contains(unauthenticatedAccessAccount);
        if (shouldApplyAccountPrefrence)
        {
            account = unauthenticatedAccessAccount!;
        }

        CreateAnonymousAccounts();
        // The match ignores case; if the chosen name is not offered, the first account is selected
        // instead.
        var item = anonymousAccounts!.FirstOrDefault(item => item.UserName.CompareNoCase(account) == 0);
        SelectedAccount = item ?? anonymousAccounts!.First();

        // Check if unauthenticated access account exists in available accounts
        if (unauthenticatedAccessAccount != null && !accounts.Contains(unauthenticatedAccessAccount))
        {
            // Returning here skips the automatic login, leaving the user to choose manually.
            Error = string.Format(Resources.UnauthenticateddAccountNotFound_Format, unauthenticatedAccessAccount);
            return;
        }

        // Logs in without user action when the remembered account is still offered and the user
        // asked to always use it, when a policy account applied, or when only one account exists.
        if ((LastAnonymousUser != null && AlwaysUseThisAccount && item != null) || shouldApplyAccountPrefrence || accounts.Count == 1)
        {
            Login();
        }
    }
}
