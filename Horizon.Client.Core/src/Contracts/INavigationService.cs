/*
 * Wraps a Prism IRegionManager with per-region setup, reset and clearing, navigation to a target
 * with a title, returning to a NavigationJournal entry, and journal updates.
 */
using System.Collections.Generic;
using Prism.Regions;

namespace Horizon.Client.Contracts
{
   public interface INavigationService
   {
      IRegionManager RegionManager { get; }

      /// <summary>
      /// regionManager defaults to null, so callers may omit it.
      /// </summary>
      IEnumerable<NavigationJournal> SetupRegion(
         string regionName,
         IRegionManager regionManager = null);

      void ResetRegion(string regionName);

      void ClearRegion(string regionName);

      void RequestNavigate(string regionName, string title, string target, NavigationParameters parameters);

      void RequestBackTo(string regionName, NavigationJournal journal);

      void UpdateCurrentJournal(string regionName, NavigationJournal journal);
   }
}
