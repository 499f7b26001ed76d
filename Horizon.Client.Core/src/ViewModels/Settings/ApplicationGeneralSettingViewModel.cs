using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Prism.Regions;

using Resources = Horizon.Client.Assets.Resources;

namespace Horizon.Client.ViewModels.Settings;

/// <summary>
/// General settings of the server's published applications: protocol, reconnect behaviour, local
/// IME, file association, shortcuts and reset. Every value is read from and written to the
/// preferences of the server passed in navigation.
/// </summary>
public partial class ApplicationGeneralSettingViewModel(IPreference preference, IGroupPolicies groupPolicies,
    IEntitlementItemService entitlementService, INavigationService navigationService, IViewsService viewsService) : ServerSettingViewModelBase
{
    private string parentRegionName = string.Empty;

    /// <summary>
    /// The protocols the server's applications support, each listed once.
    /// </summary>
    public IList<IRemoteProtocolView> Protocols => entitlementService.CreateRemoteProtocolViews(
        Server?.GetEntitlements().Where(item => item.IsApplication).SelectMany(item => item.SupportedProtocols ?? []).Distinct() ?? []).ToList();

    public bool CanChangeProtocol => Protocols.Count > 1;

    public IRemoteProtocolView? SelectedProtocol
    {
        get => Protocols.FirstOrDefault(p => p.Protocol == Server?.ServerPreference.AppPreferredProtocol);
        set
        {
            if (value is not null && Server is not null)
            {
                ServerPreference.AppPreferredProtocol = value.Protocol;
                RaisePropertyChanged();
            }
        }
    }

    /// <summary>
    /// Group policy wins over the user's choice and locks it.
    /// </summary>
    public ApplicationReconnectBehavior ReconnectBehavior
    {
        get => groupPolicies.AppReconnectBehavior ?? preference.AppReconnectBehavior;
        set
        {
            preference.AppReconnectBehavior = value;
            RaisePropertyChanged();
        }
    }

    public bool IsReconnectBehaviorLocked => groupPolicies.AppReconnectBehavior is not null;

    public bool IsMultiLaunchVisible => Server?.GetEntitlements().Any(item => item.CanMultiLaunch()) == true;

    public bool IsLocalIMEEnabled
    {
        get => Server?.ServerPreference.IsLocalIMEEnabled == true;
        set => ServerPreference.IsLocalIMEEnabled = value;
    }

    /// <summary>
    /// Hidden where drive or file redirection is turned off, as the server then registers no file
    /// associations.
    /// </summary>
    public bool IsFileAssociationVisible =>
        !((groupPolicies.DisableClientDriveRedirection ?? preference.DisableClientDriveRedirection) || groupPolicies.DisableFileRedirection == true);

    public bool IsFileAssociationEnabled
    {
        get => preference.EnableFileAssociation;
        set => preference.EnableFileAssociation = value;
    }

    public bool IsExternalPublishVisible => Server?.IsWs1Mode == false;

    public bool AllowExternalPublish
    {
        get => Server?.ServerPreference.AllowExternalPublish == true;
        set
        {
            ServerPreference.AllowExternalPublish = value;
            RaisePropertyChanged();
        }
    }

    public bool AllowAutomaticShortcuts
    {
        get => Server?.ServerPreference.InstallShortcutEnabled == true;
        set => ServerPreference.InstallShortcutEnabled = value;
    }

    /// <summary>
    /// Opens the multi-launch page in the settings region this page was shown from.
    /// </summary>
    [RelayCommand]
    private void MultiLaunch() =>
        navigationService.RequestNavigate(parentRegionName, Resources.MultiLaunch_Text, viewsService.MultiLaunchSettingView,
            new NavigationParameters { { "Server", Server } });

    [RelayCommand]
    private void Reset() => Server?.ResetAllApplicationSessions();

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);
        parentRegionName = navigationContext.Parameters.GetValue<string>("RegionName") ?? string.Empty;
        // Every value depends on the server, so all bindings read again.
        RaisePropertyChanged(string.Empty);
    }
}
