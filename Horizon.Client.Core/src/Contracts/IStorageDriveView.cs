/*
 * One storage drive for display: name, description, state text, availability and enabled flags,
 * and a writable IsConnected.
 */
namespace Horizon.Client.Contracts
{
    public interface IStorageDriveView
    {
        string Name { get; }

        string Description { get; }

        string StorageDriveStateText { get; }

        bool IsAvailable { get; }

        bool IsEnabled { get; }

        bool IsConnected { get; set; }
    }
}
