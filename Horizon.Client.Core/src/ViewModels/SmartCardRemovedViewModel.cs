/*
 * Shows the smart-card-removed notice for the server passed in the "Server" navigation parameter.
 * Closing it reports that server as logged out to the server service.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// ViewModel for displaying a smart card removed notification.
    /// </summary>
    public partial class SmartCardRemovedViewModel : BindableBase, INavigationAware
    {
        private readonly IServerService serverService;
        private IServer? server;

        [RelayCommand]
        private void Close()
        {
            // The server is null if Close runs before OnNavigatedTo or after OnNavigatedFrom.
            serverService.LoggedOut(server);
        }

        public SmartCardRemovedViewModel(IServerService serverService)
        {
            this.serverService = serverService;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            server = navigationContext.Parameters.GetValue<IServer>("Server");
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // The reference is dropped on leaving so a reused instance does not report a stale
            // server.
            server = null;
        }
    }
}
