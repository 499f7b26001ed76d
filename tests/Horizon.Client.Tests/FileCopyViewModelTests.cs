/*
 * Checks what FileCopyViewModel does with file copy states passed to OnFileCopyStateChanged: the
 * Progress it shows and how many times it raises RequestClose.
 */
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Horizon.Client.ViewModels.Remote;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Horizon.Client.Tests;

public class FileCopyViewModelTests
{
    [Fact]
    public void CopyClosesTheDialogWhenDoneButNotWhileInProgress()
    {
        var viewModel = new FileCopyViewModel(NullLoggerFactory.Instance);
        var closed = 0;
        viewModel.RequestClose += _ => closed++;

        // An in-progress state shows its own progress, 40, and must not close the dialog.
        viewModel.OnFileCopyStateChanged(new HorizonOperationState { State = HorizonOperationState.States.InProgress, Progress = 40 });
        Assert.Equal((40, 0), (viewModel.Progress, closed));

        // Completed shows 100 even though the state carries 130, and closes the dialog exactly
        // once.
        viewModel.OnFileCopyStateChanged(new HorizonOperationState { State = HorizonOperationState.States.Completed, Progress = 130 });
        Assert.Equal((100, 1), (viewModel.Progress, closed));
    }

    [Fact]
    public void CopyReportedDoneBeforeItsProgressReachesTheEndStillClosesTheDialog()
    {
        var viewModel = new FileCopyViewModel(NullLoggerFactory.Instance);
        var closed = 0;
        viewModel.RequestClose += _ => closed++;

        // Completed with progress 0 still gives 100 and one close, so closing follows the state,
        // not progress reaching the end.
        viewModel.OnFileCopyStateChanged(new HorizonOperationState { State = HorizonOperationState.States.Completed, Progress = 0 });
        Assert.Equal((100, 1), (viewModel.Progress, closed));
    }

    [Fact]
    public void FailedCopyKeepsTheDialogOpenWithAnError()
    {
        var viewModel = new FileCopyViewModel(NullLoggerFactory.Instance);
        var closed = false;
        viewModel.RequestClose += _ => closed = true;

        // A failed state sets IsFailed and raises no RequestClose.
        viewModel.OnFileCopyStateChanged(new HorizonOperationState { State = HorizonOperationState.States.Failed, Progress = 10 });

        Assert.True(viewModel.IsFailed);
        Assert.False(closed);
    }
}
