using System.Runtime.InteropServices;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// Horizon window size. (Map to Windows SIZE)
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct HzSize
    {
        /// <summary> The width.</summary>
        [MarshalAs(UnmanagedType.U4)]
        public int width;
        /// <summary> The height.</summary>
        [MarshalAs(UnmanagedType.U4)]
        public int height;
    }

}
