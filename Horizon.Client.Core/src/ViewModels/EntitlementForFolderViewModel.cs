/*
 * Entitlement row used in folder-editing lists. It adds a selection flag and reports whether the
 * wrapped entitlement supports folders. Everything else comes from EntitlementViewModel and its
 * constructor arguments.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.ViewModels
{
    public class EntitlementForFolderViewModel : EntitlementViewModel
    {
        public bool IsSupportedEntitlementFolder => Entitlement.SupportEntitlementFolders();

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // The change notification is raised on every set, even when the value does not
                // change.
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        private bool isSelected;

        public EntitlementForFolderViewModel(IHorizonEntitlement entitlement, IServer server, 
            IServerService serverService, IEventAggregator eventAggregator, IGroupPolicies groupPolicies, 
            ILogger logger, IEntitlementItemService entitlementItemService,
            IServerSettingsService serverSettingsService) : base(entitlement, server, serverService, 
                eventAggregator, groupPolicies, logger, entitlementItemService, serverSettingsService)
        {
        }
    }
}
