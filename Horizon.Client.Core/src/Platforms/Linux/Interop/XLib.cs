using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Linux.Interop;

/// <summary>
/// The libX11 functions the client calls. Handles, windows, atoms and masks are pointer-sized
/// on the C side, so they are nint here.
/// </summary>
public static class XLib
{
    private const string XLibName = "libX11.so.6";

    [DllImport(XLibName)] public static extern nint XOpenDisplay(nint displayName);
    [DllImport(XLibName)] public static extern int XCloseDisplay(nint display);
    [DllImport(XLibName)] public static extern int XConnectionNumber(nint display);
    [DllImport(XLibName)] public static extern nint XDefaultRootWindow(nint display);
    [DllImport(XLibName)] public static extern int XSelectInput(nint display, nint window, nint eventMask);
    [DllImport(XLibName)] public static extern int XFlush(nint display);
    [DllImport(XLibName)] public static extern int XPending(nint display);
    /// <summary>
    /// The buffer must hold a whole XEvent (24 longs); the call blocks until an event arrives.
    /// </summary>
    [DllImport(XLibName)] public static extern int XNextEvent(nint display, nint eventReturn);
    [DllImport(XLibName)] public static extern nint XInternAtom(nint display, string atomName, bool onlyIfExists);
    /// <summary>
    /// Offset and length count 32-bit units. The data returned must be released with XFree.
    /// </summary>
    [DllImport(XLibName)] public static extern int XGetWindowProperty(nint display, nint window, nint property, nint longOffset, nint longLength, bool delete, nint reqType, out nint actualType, out int actualFormat, out nint itemCount, out nint bytesAfter, out nint data);
    [DllImport(XLibName)] public static extern int XFree(nint data);
}
