/*
 * Implements IDialogObserver with handlers for a main-window dialog opening and closing, both of
 * which take no action.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.Services
{
    public class DialogObserver : IDialogObserver
    {
        public void OnMainWindowDialogOpened()
        {

        }

        public void OnMainWindowDialogClosed()
        {

        }
    }
}
