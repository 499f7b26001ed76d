using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary> Interface for storage drive. </summary>
    public interface IHorizonStorageDrive
    {
        /// <summary> Returns the display name of the storage drive. </summary>
        string Name { get; }
        /// <summary> Returns the description of the storage drive. </summary>
        string Description { get; }
        /// <summary> Returns the state of the storage drive. </summary>
        HorizonStorageDriveState State { get; }
        /// <summary> Raised when the state transitions to connected. </summary>
        HorizonEventT<IHorizonStorageDrive> Connected { get; }
        /// <summary> Raised when the state transitions to disconnected. </summary>
        HorizonEventT<IHorizonStorageDrive> Disconnected { get; }
        /// <summary> Connects to the storage drive. </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Connect();
        /// <summary> Disconnects from the storage drive. </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Disconnect();
    }
}
