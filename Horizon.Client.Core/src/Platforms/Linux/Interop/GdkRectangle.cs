using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Linux.Interop
{
    /// <summary>
    /// Same layout as the C GdkRectangle, which GDK fills in through a pointer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct GdkRectangle
    {
        public int x;
        public int y;
        public int width;
        public int height;
    }
}
