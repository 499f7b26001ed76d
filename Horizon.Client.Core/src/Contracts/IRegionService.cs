using Prism.Regions;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// MainRegion and ServerRegion are the fixed region names used for navigation.
   /// </summary>
   public interface IRegionService
   {
      const string MainRegion = "MainRegion";

      const string ServerRegion = "ServerRegion";

      void NavigateTo(string target, string regionName, NavigationParameters parameters = null);

      // Determine if the target view is in the specified region
      // and on top.

      bool IsActiveView(string regionName, string viewName);

      // Whether there is at least one view in the specified region.

      bool HasActiveView(string regionName);

      /// <summary>
      /// Takes out extra copies of a view from the region.
      /// </summary>
      void RemoveRedundantView(string regionName, string viewName);

      /// <summary>
      /// Records a target for later navigation and does not navigate now.
      /// </summary>
      void SetReady(string regionName, string target, NavigationParameters parameters = null);

      // Pause/Resume navigation of all views in
      // a region.

      void PauseNavigation(string regionName);

      /// <summary>
      /// Each call must follow a PauseNavigation on the same region.
      /// </summary>
      void ResumeNavigation(string regionName);
   }
}
