using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary> Interface for USB device. </summary>
    public interface IHorizonUsbDevice
    {
        /// <summary> Returns the display name of the USB device. </summary>
        string Name { get; }
        /// <returns>Returns the vendor ID of the USB device (int).</returns>
        int Vid { get; }
        /// <returns>Returns the product ID of the USB device (int).</returns>
        int Pid { get; }
        /// <summary> Returns the ID of the USB device. </summary>
        long Id { get; }
        /// <summary> Returns the state of the USB device. </summary>
        HorizonUsbDeviceState State { get; }
        /// <summary> Raised when the state transitions to connected. </summary>
        HorizonEventT<IHorizonUsbDevice> Connected { get; }
        /// <summary> Raised when the state transitions to disconnected. </summary>
        HorizonEventT<IHorizonUsbDevice> Disconnected { get; }
        /// <summary> Connects to the USB device. </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool Connect();
        /// <summary>
        /// Connects to the USB device by the specific remote desktop session.
        /// </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool ConnectTo(IHorizonSession session);
        /// <summary> Disconnects from the USB device. </summary>
        [return: MarshalAsAttribute(UnmanagedType.U1)]
        bool Disconnect();
    }
}
