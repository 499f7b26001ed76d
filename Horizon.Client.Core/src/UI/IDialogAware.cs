using System;
using Prism.Services.Dialogs;

namespace Horizon.Client.UI
{
    /// <summary>
    /// View model of a dialog: told when the dialog opens and closes, and able to ask for the close.
    /// </summary>
    public interface IDialogAware
    {
        bool CanCloseDialog();

        void OnDialogClosed(DialogResult result);

        void OnDialogOpened(IDialogParameters parameters);

        event Action<DialogResult> RequestClose;
    }
}
