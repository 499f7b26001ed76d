using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Resuming from wake up warning.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HzResumingFromWakeUpWarning
    {
        /// <summary>Warning title.</summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string title;
        /// <summary>Warning information.</summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string info;
        /// <summary>Whether to quit the client.</summary>
        [MarshalAs(UnmanagedType.I1)]
        public bool quitClient;
    }
}
