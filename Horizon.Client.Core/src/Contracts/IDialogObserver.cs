/*
 * Receives paired notifications for a main-window dialog opening and closing.
 */
namespace Horizon.Client.Contracts
{
   public interface IDialogObserver
   {
      void OnMainWindowDialogOpened();

      void OnMainWindowDialogClosed();
   }
}
