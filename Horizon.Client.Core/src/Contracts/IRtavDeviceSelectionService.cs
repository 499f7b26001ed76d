/*
 * Declares the saving, loading, clearing and logging of multi-device webcam and microphone
 * preferences, and an asynchronous device-selection popup; both interfaces expose
 * ClearTemporaryPreferencesOnShutdown.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Horizon.Client.Models;
using Horizon.Client.Services;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.Contracts
{
   public interface IMultiDeviceRtavPreferenceService
   {
      MultiDeviceRtavPreference LoadPreferences();

      void SavePreferences(MultiDeviceRtavPreference preference);

      void ClearPreferences();

      bool HasSavedPreferences();

      void ClearTemporaryPreferencesOnShutdown();

      /// <summary>
      /// Webcams and microphones arrive as separate SelectedDeviceInfo lists, and a single
      /// rememberPreference flag applies to both lists.
      /// </summary>
      void HandleDeviceSelection(
         List<SelectedDeviceInfo> selectedWebcams,
         List<SelectedDeviceInfo> selectedMicrophones,
         bool rememberPreference);

      void LogPreferences(MultiDeviceRtavPreference preference);
   }

   public interface IRtavDeviceSelectionService
   {
      Task ShowDeviceSelectionPopupAsync();

      void ClearTemporaryPreferencesOnShutdown();
   }
}
