/*
 * Dialog view model with no state of its own: closing is always allowed, and opening or closing
 * changes nothing.
 */
using Horizon.Client.UI;
using System;

namespace Horizon.Client.ViewModels
{
    public class AppResumptionConfirmViewModel : ViewModelBase, IDialogAware
    {
        public bool CanCloseDialog()
        {
            return true;
        }

        public void OnDialogClosed(DialogResult result)
        {
        }

        public void OnDialogOpened(Prism.Services.Dialogs.IDialogParameters parameters)
        {
        }

        public event Action<DialogResult> RequestClose;
    }
}
