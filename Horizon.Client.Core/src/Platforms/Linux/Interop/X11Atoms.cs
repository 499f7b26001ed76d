namespace Horizon.Client.Platforms.Linux.Interop;
/// <summary>
/// Refer ICCCM and EWMH specification for Atoms
/// </summary>
public class X11Atoms
{
    /// <summary>
    /// Unsigned constant used as an argument in few X11 functions
    /// </summary>
    public static nint XA_CARDINAL { get; } = 6;
    /// <summary>
    /// Unsigned constant referring to an atom child type in
    /// specification where they are referred as children of a window
    /// Complex types can have simple types as children
    /// </summary>
    public static nint XA_ATOM { get; } = 4;
    /// <summary>
    /// Predefined atom of the WINDOW type
    /// </summary>
    public static nint XA_WINDOW { get; } = 33;
    /// <summary>
    /// Connection to the X server, opened once
    /// </summary>
    public static nint Display { get; } = XLib.XOpenDisplay(nint.Zero);
    /// <summary>
    /// Atom used to see if Window manager supports a particular atom
    /// </summary>
    public static nint _NET_SUPPORTED { get; } = XLib.XInternAtom(Display, "_NET_SUPPORTED", true);
    /// <summary>
    /// Atom to a complex type required to make a window go fulscreen
    /// </summary>
    public static nint _NET_WM_FULLSCREEN_MONITORS { get; } = XLib.XInternAtom(Display,"_NET_WM_FULLSCREEN_MONITORS", false);
    /// <summary>
    /// Atom for basic type of window
    /// </summary>
    public static nint _NET_WM_WINDOW_TYPE { get; } = XLib.XInternAtom(Display, "_NET_WM_WINDOW_TYPE", false);
    /// <summary>
    /// Atom for Child type
    /// </summary>
    public static nint _NET_WM_WINDOW_TYPE_DOCK { get; } = XLib.XInternAtom(Display, "_NET_WM_WINDOW_TYPE_DOCK", false);
    /// <summary>
    /// ICCCM atom a window manager puts on managed top-level windows
    /// </summary>
    public static nint WM_STATE { get; } = XLib.XInternAtom(Display, "WM_STATE", false);
    /// <summary>
    /// Atom for the virtual desktop a window is on
    /// </summary>
    public static nint _NET_WM_DESKTOP { get; } = XLib.XInternAtom(Display, "_NET_WM_DESKTOP", false);
    /// <summary>
    /// Atom for the virtual desktop shown now
    /// </summary>
    public static nint _NET_CURRENT_DESKTOP { get; } = XLib.XInternAtom(Display, "_NET_CURRENT_DESKTOP", false);
    /// <summary>
    /// Atom for the window that has the focus
    /// </summary>
    public static nint _NET_ACTIVE_WINDOW { get; } = XLib.XInternAtom(Display, "_NET_ACTIVE_WINDOW", false);
}
