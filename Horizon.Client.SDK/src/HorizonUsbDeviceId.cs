using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// USB ID pair.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HorizonUsbDeviceId
    {
        ///<summary>
        /// VID.
        ///</summary>
        public int vid;
        ///<summary>
        /// PID.
        ///</summary>
        public int pid;
    }
}
