/*
 * A placeholder view model for a refreshing screen. It accepts every navigation, does nothing on
 * arrival or departure, and is not kept alive in its region.
 */
namespace Horizon.Client.ViewModels;

public class RefreshingViewModel() : ViewModelBase, INavigationAware, IRegionMemberLifetime
{
    public bool KeepAlive => false;

    public bool IsNavigationTarget(NavigationContext navigationContext)
    {
        return true;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext)
    {
    }

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
    }
}
