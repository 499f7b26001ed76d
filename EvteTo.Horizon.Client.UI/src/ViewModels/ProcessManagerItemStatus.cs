/*
 * Status values for a process-manager item: running, not responding or unknown.
 */
namespace EvteTo.Horizon.Client.UI.ViewModels
{
   public enum ProcessManagerItemStatus
   {
      Running = 0,
      NotResponding = 1,
      Unknown = 2
   }
}
