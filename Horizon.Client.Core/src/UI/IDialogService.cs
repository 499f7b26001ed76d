using System;
using Prism.Services.Dialogs;

namespace Horizon.Client.UI
{
    /// <summary>
    /// Shows content dialogs over an owner window and reports which button closed them.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows a dialog whose body is the registered view named by <paramref name="content"/>.
        /// </summary>
        Task<DialogResult> ShowContentAsync(
            string? title,
            string content,
            IDialogParameters? parameters,
            string? primaryButtonContent,
            string? secondaryButtonContent,
            string? closeButtonContent,
            DialogButton defaultButton,
            IWindow? owner,
            Action<DialogResult>? onClose = null,
            string? closeButtonTooltipText = null,
            IDialogCloseToken? closeToken = null);

        /// <summary>
        /// Shows a dialog whose title and body are text or ready-made controls.
        /// </summary>
        Task<DialogResult> ShowContentAsync(
            object? title,
            object? content,
            string? primaryButtonText,
            string? secondaryButtonText,
            string? closeButtonText,
            DialogButton defaultButton,
            IWindow? owner,
            object? primaryCommandParameter = null,
            string[]? additionalClassNames = null,
            IDialogCloseToken? dialogCloseToken = null,
            bool highlightUnsupportedByGPOSettings = false,
            Action<Action<bool>>? configure = null,
            string? metadataText = null);

        /// <summary>
        /// Shows an alert whose body is the registered view named by <paramref name="messageView"/>.
        /// </summary>
        Task<DialogResult> ShowAlertAsyncWithOwner(
            string? title,
            string messageView,
            IDialogParameters? dialogParameters,
            string? primaryActionTitle = null,
            string? secondaryActionTitle = null,
            string? okActionTitle = null,
            DialogButton closeButton = DialogButton.Close,
            IWindow? owner = null,
            Action<DialogResult>? onClose = null,
            string? closeButtonTooltipText = null,
            IDialogCloseToken? closeTokenHolder = null);
    }
}
