/*
 * Wraps the Prism region manager so views can be requested before their region exists. A request
 * for an unregistered region is stored as pending, one per region with later requests overwriting
 * earlier ones, and SetReady later replays it in place of its own target. Paused regions silently
 * drop requests; nothing is queued, so resuming does not replay them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using Microsoft.Extensions.Logging;
using Prism.Ioc;
using Prism.Regions;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.Services
{
   internal class RegionService : IRegionService
   {
      #region Private Members

      /// <summary>
      /// Maps a region name to the postponed view name and its parameters.
      /// </summary>
      private readonly Dictionary<String, KeyValuePair<String, NavigationParameters>> pendingNavigations
         = new Dictionary<String, KeyValuePair<String, NavigationParameters>>();

      // Regions whose navigation is paused
      private readonly HashSet<String>              pausedNavigations = new HashSet<String>();
      private readonly IRegionManager               regionManager;
      private readonly ILogger                      logger;


      #endregion

      #region Constructor

      public RegionService(IApplication app, IRegionManager regionManager)
      {
         this.logger         = app.GetLogger<RegionService>();
         this.regionManager  = regionManager;
      }

      #endregion

      #region Method
      private void SetPending(String regionName, String target, NavigationParameters parameters)
      {
         this.logger.For().Info("{Region} is not ready, navigating to {View} is postponed", regionName, target);
         this.pendingNavigations[regionName] = new KeyValuePair<String, NavigationParameters>(target, parameters);
      }

      public Boolean IsActiveView(String regionName, String viewName)
      {
         if (!(this.regionManager?.Regions?.ContainsRegionWithName(regionName) ?? false))
         {
            return false;
         }

         // Compares only the simple runtime type name of the first active view, so a view name
         // that includes a namespace never matches.
         return this.regionManager.Regions[regionName]?.ActiveViews?.FirstOrDefault()?.GetType().Name == viewName;
      }

      // When a region is ready, the region will be navigated to the pending view if any, otherwise to the target view
      public void SetReady(String regionName, String target, NavigationParameters parameters = null)
      {
         // Example: NavigateTo("Home", "Main") before "Main" exists stores Home as pending;
         // SetReady("Main", "Login") then removes that entry and navigates to Home, ignoring Login
         // and its parameters.
         if (this.pendingNavigations.ContainsKey(regionName))
         {
            var navigationTarget = this.pendingNavigations[regionName];
            this.pendingNavigations.Remove(regionName);
            this.logger.For().Info("{Region} is ready and navigating to {View}", regionName, target);
            // If the region is still unregistered here, NavigateTo stores the request as pending
            // again; if the region is paused, the removed entry is lost.
            this.NavigateTo(navigationTarget.Key, regionName, navigationTarget.Value);
         }
         else
         {
            this.NavigateTo(target, regionName, parameters);
         }
      }

      public void NavigateTo(String target, String regionName, NavigationParameters parameters = null)
      {
         this.logger.For().Info("{Region} is navigating to {View}", regionName, target);

         // The log line above is written even when the request is dropped here.
         if (this.pausedNavigations.Contains(regionName))
         {
            return;
         }

         if (this.regionManager?.Regions?.ContainsRegionWithName(regionName) ?? false)
         {
            this.regionManager.RequestNavigate(regionName, target, parameters);
         }
         else
         {
            SetPending(regionName, target, parameters);
         }
      }

      public void PauseNavigation(String regionName)
      {
         this.logger.For().Info("Navigation of {Region} is paused", regionName);
         // A set, so pausing twice needs only one resume.
         this.pausedNavigations.Add(regionName);
      }

      public void ResumeNavigation(String regionName)
      {
         this.logger.For().Info("Navigation of {Region} is resumed", regionName);
         this.pausedNavigations.Remove(regionName);
      }
      #endregion
   }
}
