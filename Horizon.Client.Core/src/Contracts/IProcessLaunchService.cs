using System;
using System.Threading.Tasks;
using Horizon.Client;

namespace Horizon.Client.Contracts
{
   /// <summary>
   /// Interface of Launch Service.
   /// </summary>
   public interface ILauncherService
   {
      /// <summary>
      /// Launches the third party application.
      /// </summary>
      /// <param name="cmd">The application need to be launched.</param>
      void Launch(String cmd);
   }

   /// <summary>
   /// Launches from command-line arguments; isStartup is true for the arguments the process started
   /// with.
   /// </summary>
   public interface IParametricLauncher
   {
      /// <summary>
      /// Returns whether the launch succeeded.
      /// </summary>
      Boolean Launch(string[] args, bool isStartup);

      Task<Boolean> LaunchAsync(string[] args, bool isStartup);
   }
}
