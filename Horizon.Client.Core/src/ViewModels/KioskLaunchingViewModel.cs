using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;

namespace Horizon.Client.ViewModels
{
    /// <summary>
    /// Launching view model.  Shows a retry message when the launch of the selected item is retried.
    /// </summary>
    public class KioskLaunchingViewModel : BindableBase, INavigationAware
    {
        private string? launchItem;
        private IServer? server;

        public string? RetryMessage { get; private set; }

        public KioskLaunchingViewModel(IEventAggregator eventAggregator)
        {
            eventAggregator.GetEvent<EntitlementLaunchRetryEvent>().Subscribe(OnEntitlementLaunchRetry, ThreadOption.UIThread);
        }

        private void OnEntitlementLaunchRetry(EntitlementLaunchRetryEventArgs arg)
        {
            if (ReferenceEquals(server, arg.Server))
            {
                // launchItem is a string key here; the matching entitlement is looked up on the
                // server each time a retry arrives.
                var entitlement = server!.LookupEntitlement(launchItem);
                if (entitlement.Id.Equals(arg.EntitlementId))
                {
                    var type = entitlement.IsDesktop ? Horizon.Client.Assets.Resources.DesktopSession_Text : Horizon.Client.Assets.Resources.AppSession_Text;
                    // The session type text is passed as both format arguments.
                    RetryMessage = string.Format(Horizon.Client.Assets.Resources.ConnectionRetryMessage_Format, type, type);
                    RaisePropertyChanged(nameof(RetryMessage));
                }
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            server = null;
            launchItem = string.Empty;
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            server = navigationContext.Parameters.GetValue<IServer>("server");

            var temp = navigationContext.Parameters.GetValue<string>("launchItem");
            // A blank parameter keeps the previous launchItem instead of overwriting it.
            if (!string.IsNullOrWhiteSpace(temp))
            {
                launchItem = temp;
            }

            // Cleared on every arrival so a message from an earlier launch is not shown.
            RetryMessage = null;
            RaisePropertyChanged(nameof(RetryMessage));
        }
    }
}
