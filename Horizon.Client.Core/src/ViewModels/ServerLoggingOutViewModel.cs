/*
 * Navigation-aware view model with no state: it accepts every navigation request for reuse and
 * does nothing when navigated to or from.
 */
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    public class ServerLoggingOutViewModel : BindableBase, INavigationAware
    {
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
}
