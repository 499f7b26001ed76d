/*
 * Loads the first page of the main window: the Load command navigates "MainRegion" to the servers
 * view only when that region has no active view yet. Later calls to Load leave the current page in
 * place.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Contracts;

namespace Horizon.Client.ViewModels
{
    public partial class MainViewModel : ViewModelBase
    {
        IRegionService regionService;
        IViewsService viewsService;
        public MainViewModel(IRegionService regionService, IViewsService viewsService)
        {
            this.regionService = regionService;
            this.viewsService = viewsService;
        }


        [RelayCommand]
        public void Load()
        {
            if (regionService.HasActiveView("MainRegion"))
            {
                return;
            }
            regionService.NavigateTo(viewsService.ServersView, "MainRegion");
        }
    }
}
