/*
 * Holds settable startup options. SkipCrlRevocation is a nullable bool, so null is a third state,
 * distinct from true and false.
 */
namespace Horizon.Client.Contracts
{
   public interface IClientApplicationStartupMode
   {
      ParametricType ParametricType { get; set; }

      bool LaunchMinimized { get; set; }

      bool InstallShortcutsThenQuit { get; set; }

      bool Unattended { get; set; }

      bool NonInteractive { get; set; }

      bool LockServer { get; set; }

      bool? SkipCrlRevocation { get; set; }
   }
}
