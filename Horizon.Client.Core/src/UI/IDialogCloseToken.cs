using System;

namespace Horizon.Client.UI
{
    /// <summary>
    /// Lets the caller of a dialog close it from outside.
    /// </summary>
    public interface IDialogCloseToken
    {
        bool IsClosed { get; }

        void Close(DialogResult result = DialogResult.None);

        event Action<DialogResult> RequestClose;
    }
}
