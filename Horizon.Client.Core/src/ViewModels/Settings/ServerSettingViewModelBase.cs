/*
 * Base for per-server settings pages. It takes the "Server" and "Data" navigation parameters on
 * arrival and clears both on leaving, so derived pages can use them only while shown.
 */
using Horizon.Client.Contracts;
using Prism.Regions;

namespace Horizon.Client.ViewModels.Settings;

public class ServerSettingViewModelBase : NavigationViewModelBase
{
    public IServer Server { get; protected set; }

    public object AssociatedData { get; protected set; }

    /// <summary>
    /// Dereferences Server, so it fails while no navigation has set it.
    /// </summary>
    public IServerPreference ServerPreference => Server.ServerPreference;

    public override void OnNavigatedTo(NavigationContext navigationContext)
    {
        base.OnNavigatedTo(navigationContext);

        Server = navigationContext.Parameters.GetValue<IServer>("Server");
        AssociatedData = navigationContext.Parameters.GetValue<object>("Data");
    }

    public override void OnNavigatedFrom(NavigationContext navigationContext)
    {
        base.OnNavigatedFrom(navigationContext);

        Server = null;
        AssociatedData = null;
    }
}
