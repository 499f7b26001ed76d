/*
 * Defines the data used across a dialog's lifecycle: event arguments carrying a DialogResult for
 * the closing and closed stages, a token through which code asks for a dialog to close, and a bag
 * of window settings.
 */
using Avalonia.Controls;
using Horizon.Client.Primitives;
using System;

namespace Horizon.Client.UI
{
    public class DialogClosedEventArgs : EventArgs
    {
        private readonly DialogResult result;

        public DialogClosedEventArgs(DialogResult result)
        {
            this.result = result;
        }

        public DialogResult Result => result;
    }

    public class DialogCloseToken : IDialogCloseToken, IDisposable
    {
        /// <summary>
        /// Gets whether the dialog has already been closed.
        /// </summary>
        public bool IsClosed { get; private set; }

        public void Dispose()
        {
            this.Close();
        }

        /// <summary>
        /// Marks the token closed and raises RequestClose at most once. The handlers are detached
        /// before they are invoked, so a second Close or a later Dispose sets IsClosed again but
        /// raises nothing. Dispose closes with DialogResult.None.
        /// </summary>
        public void Close(DialogResult result = DialogResult.None)
        {
            // Flag the dialog as closed
            this.IsClosed = true;

            // Invoke the RequestClose event (if it has subscribers)
            var close = this.RequestClose;
            this.RequestClose = null;
            if (close != null)
                close(result);
        }

        /// <summary>
        /// Occurs when <see cref="Close"/> is invoked.
        /// </summary>
        public event Action<DialogResult> RequestClose;
    }

    public class DialogClosingEventArgs : EventArgs
    {
        private readonly DialogResult result;
        private Deferral deferral;

        public DialogClosingEventArgs(DialogResult result)
        {
            this.result = result;
        }

        public void SetDeferral(Deferral deferral)
        {
            this.deferral = deferral;
        }

        public DialogResult Result => result;

        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Every property is nullable or a reference type, so a settings object can leave any of them
    /// unset as null.
    /// </summary>
    public class DialogSettings
    {
        public bool? ShowTitleBar { get; set; }

        public bool? Transparent { get; set; }

        public bool? CanResize { get; set; }

        public SizeToContent? SizeToContent { get; set; }

        public bool? ShowInTaskbar { get; set; }

        public bool? ShowActivated { get; set; }

        public WindowStartupLocation? WindowStartupLocation { get; set; }

        public string Title { get; set; }

        public bool? AllowDragMove { get; set; }

        public bool? Topmost { get; set; }
    }
}
