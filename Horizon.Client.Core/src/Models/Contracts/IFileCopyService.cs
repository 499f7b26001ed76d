using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Contracts;

/// <summary>
/// A file copy between the client and a remote session.
/// </summary>
public interface IFileCopyService
{
    event Action<HorizonOperationState> FileCopyStateChanged;

    void CancelFileCopy(FileCopyType fileCopyType);

    void FinishOperation();
}
