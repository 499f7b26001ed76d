/*
 * Builds entitlement folder view models through a factory delegate that the constructor resolves
 * once from the Prism container; each create call passes its arguments straight to that delegate
 * and returns its result.
 */
using System;
using Horizon.Client.Contracts;
using Horizon.Client.ViewModels;
using Prism.Ioc;

namespace Horizon.Client.Services
{
    public class EntitlementFolderItemService : IEntitlementFolderItemService
    {
        private readonly Func<string, string, uint, bool, IServer, EntitlementFolderViewModel> entitlementFolderViewResolver;
        public EntitlementFolderItemService(IContainerExtension container)
        {
            entitlementFolderViewResolver = container.Resolve<Func<string, string, uint, bool, IServer, EntitlementFolderViewModel>>();
        }

        public EntitlementFolderViewModel CreateEntitlementFolderView(string parentFolder, string subFolder, uint colorType, bool isFavorite, IServer server)
        {
            // The arguments keep their declared order, so parentFolder and subFolder must not be
            // swapped; both are strings, so the compiler would not catch it.
            return entitlementFolderViewResolver.Invoke(parentFolder, subFolder, colorType, isFavorite, server);
        }
    }
}
