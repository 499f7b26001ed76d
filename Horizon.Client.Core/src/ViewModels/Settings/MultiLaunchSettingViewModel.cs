/*
 * Shows the current server's entitlements that can be multi-launched, as view objects, while this
 * settings page is open. Navigating to the page clears the list and refills it from the server,
 * and navigating away empties it, so each visit reflects the entitlements at that moment.
 */
using System.Collections.ObjectModel;
using DynamicData;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;

namespace Horizon.Client.ViewModels.Settings
{
    public class MultiLaunchSettingViewModel : ServerSettingViewModelBase
    {
        private readonly IEntitlementItemService entitlementItemService;
        private ObservableCollection<object> multiLaunchEntitlements;
        public ObservableCollection<object> MultiLaunchEntitlements => multiLaunchEntitlements ??= new ObservableCollection<object>();

        public MultiLaunchSettingViewModel(IEntitlementItemService entitlementItemService)
        {
            this.entitlementItemService = entitlementItemService;
        }

        public override void OnNavigatedTo(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            MultiLaunchEntitlements.Clear();
            // Filters by CanMultiLaunch and turns each entitlement into a view object through the
            // entitlement item service; ToList runs the query once.
            var newPresentedEntitlements = Server.GetEntitlements().Where(item => item.CanMultiLaunch()).Select(item => entitlementItemService.CreateEntitlementView(item, Server)).ToList();
            if (newPresentedEntitlements.Any())
            {
                MultiLaunchEntitlements.AddRange(newPresentedEntitlements);
                // Raised only when items were added; an empty result leaves the cleared list and
                // sends no property notification.
                RaisePropertyChanged(nameof(MultiLaunchEntitlements));
            }

        }

        public override void OnNavigatedFrom(Prism.Regions.NavigationContext navigationContext)
        {
            base.OnNavigatedFrom(navigationContext);
            MultiLaunchEntitlements.Clear();
        }
    }
}
