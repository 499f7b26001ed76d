/*
 * Declares two hook-installation calls, each reporting its outcome as a bool.
 */
namespace Horizon.Client.Contracts
{
   public interface ISecurityConfig
   {
      bool InstallProtectionHooks();

      bool InstallWorkerThreadHooks();
   }
}
