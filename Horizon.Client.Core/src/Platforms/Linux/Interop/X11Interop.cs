/*
 * Adapts the IX11Interop contract to libX11. The atom properties return values held by X11Atoms.
 * Each method forwards directly to the matching XLib call, with no checks or state of its own.
 * Callers share the single Default instance and pass in the display handle they opened.
 */
using System.Net.Sockets;

namespace Horizon.Client.Platforms.Linux.Interop;

/// <summary>
/// Concrete implementation of <see cref="IX11Interop"/> backed by the native
/// libX11 P/Invoke wrappers.
/// </summary>
public sealed class X11Interop : IX11Interop
{
    /// <summary>
    /// Shared instance used by the production code.
    /// </summary>
    public static IX11Interop Default { get; } = new X11Interop();

    /// <inheritdoc />
    public nint Display => X11Atoms.Display;

    /// <inheritdoc />
    public nint WmStateAtom => X11Atoms.WM_STATE;

    /// <inheritdoc />
    public nint WindowDesktopAtom => X11Atoms._NET_WM_DESKTOP;

    /// <inheritdoc />
    public nint CurrentDesktopAtom => X11Atoms._NET_CURRENT_DESKTOP;

    /// <inheritdoc />
    public nint CardinalAtom => X11Atoms.XA_CARDINAL;

    /// <inheritdoc />
    public nint ActiveWindowAtom => X11Atoms._NET_ACTIVE_WINDOW;

    /// <inheritdoc />
    public nint WindowTypeAtom => X11Atoms.XA_WINDOW;

    /// <inheritdoc />
    public nint OpenDisplay()
    {
        // A null display name makes Xlib connect to the display named by the DISPLAY environment
        // variable.
        return XLib.XOpenDisplay(nint.Zero);
    }

    /// <inheritdoc />
    public void CloseDisplay
        (nint display)
    {
        XLib.XCloseDisplay(display);
    }

    /// <inheritdoc />
    public nint DefaultRootWindow
        (nint display)
    {
        return XLib.XDefaultRootWindow(display);
    }

    /// <inheritdoc />
    public void SelectInput
        (nint display, nint window, nint mask)
    {
        XLib.XSelectInput(display, window, mask);
    }

    /// <inheritdoc />
    public void Flush
        (nint display)
    {
        XLib.XFlush(display);
    }

    /// <inheritdoc />
    public Socket CreateEventSocket
        (nint display)
    {
        // The socket does not own the connection's file descriptor, so disposing it leaves the
        // descriptor open; CloseDisplay still has to close the connection.
        return new Socket(new SafeSocketHandle((nint)XLib.XConnectionNumber(display), ownsHandle: false));
    }

    /// <inheritdoc />
    public int Pending
        (nint display)
    {
        return XLib.XPending(display);
    }

    /// <inheritdoc />
    public void NextEvent
        (nint display, nint eventBuffer)
    {
        XLib.XNextEvent(display, eventBuffer);
    }

    /// <inheritdoc />
    public int GetWindowProperty(nint display, nint window, nint property, nint expectedType, out nint actualType, out int actualFormat, out nint itemCount, out nint data)
    {
        // Offset 0 and length 1 request a single 32-bit unit, which holds one CARDINAL or WINDOW
        // value. Passing delete false leaves the property on the window, and the remaining-bytes
        // count is discarded. Any returned data must be released with Free.
        return XLib.XGetWindowProperty(display, window, property, nint.Zero, new nint(1), delete: false, expectedType, out actualType, out actualFormat, out itemCount, out _, out data);
    }

    /// <inheritdoc />
    public void Free
        (nint data)
    {
        XLib.XFree(data);
    }
}
