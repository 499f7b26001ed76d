using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Extensions;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Microsoft.Extensions.Logging;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.ViewModels.Remote;

/// <summary>
///     Represents the view model for managing file copy operations.
/// </summary>
public partial class FileCopyViewModel : ViewModelBase, IDialogAware
{
    /// <summary>
    /// The logger instance.
    /// </summary>
    private readonly ILogger logger;

    private IFileCopyService? fileCopyService;
    private FileCopyType fileCopyType;

    [ObservableProperty]
    private int progress;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsFailed))]
    private string? error;

    /// <summary>
    ///     Gets A value indicating whether the file copy operation has an associated error.
    /// </summary>
    public bool IsFailed => !string.IsNullOrEmpty(Error);

    #region RelayCommand

    [RelayCommand]
    public void Cancel()
    {
        logger.For().Info("File copy is cancelled.");
        // A failed copy is not cancelled again. Once Error is set, Cancel only finishes the
        // operation and closes.
        if (!IsFailed)
        {
            fileCopyService?.CancelFileCopy(fileCopyType);
        }

        // Finishing and closing happen whether or not cancellation was sent.
        fileCopyService?.FinishOperation();

        RequestClose?.Invoke(DialogResult.None);
    }

    #endregion

    /// <summary>
    ///     Handles the event when the file copy state changes.
    /// </summary>
    /// <param name="state">The new state of the file copy operation.</param>
    public void OnFileCopyStateChanged(HorizonOperationState state)
    {
        switch (state.State)
        {
            case HorizonOperationState.States.InProgress:
                UpdateProgress(state.Progress);
                break;

            // Ok completes and closes the dialog whatever progress it reports.
            case HorizonOperationState.States.Completed:
                Completed();
                break;

            // An error keeps the dialog open to show the message, and makes Cancel skip
            // cancellation.
            case HorizonOperationState.States.Failed:
                UpdateError();
                break;
            // These states leave progress and error as they were.
            case HorizonOperationState.States.Cancelled:
            default:
                break;
        }
    }

    /// <summary>
    ///     Handles the completion of the file copy operation.
    /// </summary>
    private void Completed()
    {
        Progress = ProgressRange.Max;
        logger.For().Debug("File copy completed.");
        fileCopyService?.FinishOperation();
        RequestClose?.Invoke(DialogResult.None);
    }

    /// <summary>
    ///     Updates the error message based on the file copy type.
    /// </summary>
    private void UpdateError()
    {
        // Any type other than File gets the drag-and-drop message.
        Error = fileCopyType == FileCopyType.File ? Resources.FileCopyError_Text : Resources.DragAndDropError_Text;
    }

    /// <summary>
    ///     Updates the progress of the file copy operation.
    /// </summary>
    /// <param name="value">The new progress value.</param>
    private void UpdateProgress(int value)
    {
        // Values above Max are clamped for display, and any value at or above Max closes the
        // dialog. For example, 130 shows 100 and completes, while 99 only updates.
        Progress = Math.Min(value, ProgressRange.Max);
        if (value >= ProgressRange.Max)
        {
            Completed();
        }
    }

    /// <summary>
    /// Initializes a new instance of the FileCopyViewModel class.
    /// </summary>
    /// <param name="loggerFactory">The logger factory to create logger instances for this view model.</param>
    public FileCopyViewModel(ILoggerFactory loggerFactory)
    {
        logger = loggerFactory.GetLogger<FileCopyViewModel>();
    }

    #region IDialogAware Implementation

    #region Public Methods

    /// <summary>
    ///     Determines whether the dialog can be closed.
    /// </summary>
    /// <returns>True if the dialog can be closed; otherwise, false.</returns>
    public bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    ///     Called when the dialog is closed.
    /// </summary>
    /// <param name="result">The result of the dialog.</param>
    public void OnDialogClosed(DialogResult result)
    {
        // Assumes OnDialogOpened has set the service; a close before that throws.
        fileCopyService!.FileCopyStateChanged -= OnFileCopyStateChanged;
    }

    /// <summary>
    ///     Called when the dialog is opened.
    /// </summary>
    /// <param name="parameters">The dialog parameters.</param>
    public void OnDialogOpened(IDialogParameters parameters)
    {
        fileCopyService = parameters.GetValue<IFileCopyService>("FileCopyService");
        fileCopyType = parameters.GetValue<FileCopyType>("FileCopyType");
        var state = parameters.GetValue<HorizonOperationState>("FileCopyState");
        // The state passed in is applied first, so the dialog shows the current progress or error
        // before later events arrive.
        OnFileCopyStateChanged(state);

        fileCopyService.FileCopyStateChanged += OnFileCopyStateChanged;
    }

    /// <summary>
    ///     Event raised when the dialog should be closed.
    /// </summary>
    public event Action<DialogResult>? RequestClose;

    #endregion

    #endregion
}
