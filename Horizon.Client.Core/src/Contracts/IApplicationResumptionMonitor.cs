/*
 * Declares the calls that drive app-session resumption: progress notifications, cancellation,
 * reconnecting, and showing or hiding the prompt.
 */
using System;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   public interface IApplicationResumptionMonitor
   {
      void AuthDone();

      void StartAppResumption();

      void EntitlementsLoaded();

      void CacnelAppResumption();

      Boolean ReconnectToAppSession();

      Boolean ShouldShowResumptionPrompt();

      void HideResumptionPrompt();
   }
}
