/*
 * Declares the auto-update contract: read-only settings and the newly found version, a settable
 * state and view flag, and operations to start, stop, check, download, install and abort.
 */
using System;
using Horizon.Client.Models.Services;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   public interface IAutoUpdateService
   {
      bool AutoCheckForUpdate { get; }

      bool AutoDownloadForUpdates { get; }

      HorizonClientVersion NewVersion { get; }

      bool HasNewVersion { get; }

      Boolean IsViewActive { get; set; }

      AutoUpdateState AutoUpdateState { get; set; }

      void Startup();

      void Shutdown();

      void CheckForUpdates();

      void Download();

      void Install();

      void Abort();

      string GetFormattedVersion();
   }
}
