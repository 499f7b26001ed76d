/*
 * Declares a disposable scheduler that takes IEntitlementAction requests, processes them, and
 * cancels all of them, optionally for re-authentication.
 */
using System;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   public interface IEntitlementActionScheduler : IDisposable
   {
      void Start();

      void Stop();

      void Process();

      void RequestAction(IEntitlementAction action);

      void CancelAll(bool isReAuthentication = false);
   }
}
