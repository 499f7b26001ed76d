using System.Net.Sockets;

namespace Horizon.Client.Platforms.Linux.Interop;

/// <summary>
/// Abstraction over the native X11 API used to watch the topmost window of
/// the client's own process.  Mockable surface for unit tests.
/// </summary>
public interface IX11Interop
{
    /// <summary>The shared X11 display handle (caller must not close it).</summary>
    nint Display { get; }

    /// <summary>ICCCM WM_STATE atom.</summary>
    nint WmStateAtom { get; }

    /// <summary>EWMH _NET_WM_DESKTOP atom.</summary>
    nint WindowDesktopAtom { get; }

    /// <summary>EWMH _NET_CURRENT_DESKTOP atom.</summary>
    nint CurrentDesktopAtom { get; }

    /// <summary>Atom type used by EWMH cardinal properties.</summary>
    nint CardinalAtom { get; }

    /// <summary>EWMH _NET_ACTIVE_WINDOW atom.</summary>
    nint ActiveWindowAtom { get; }

    /// <summary>Atom type of X11 (XA_WINDOW) window properties.</summary>
    nint WindowTypeAtom { get; }

    /// <summary>Opens the X11 display.  Returns NULL (<see cref="nint.Zero"/>) on failure.</summary>
    nint OpenDisplay();

    /// <summary>Closes the X11 display.</summary>
    void CloseDisplay
        (nint display);

    /// <summary>Returns the root window of the display.</summary>
    nint DefaultRootWindow
        (nint display);

    /// <summary>Selects the event mask of a window.</summary>
    void SelectInput
        (nint display, nint window, nint mask);

    /// <summary>Flushes the output buffer of the display.</summary>
    void Flush
        (nint display);

    /// <summary>Creates a socket wrapping the X11 connection file descriptor without owning it.</summary>
    Socket CreateEventSocket
        (nint display);

    /// <summary>Returns the number of events queued and ready for processing.</summary>
    int Pending
        (nint display);

    /// <summary>Pops the next event of the queue into <paramref name="eventBuffer"/>.</summary>
    void NextEvent
        (nint display, nint eventBuffer);

    /// <summary>Reads a property of a window.</summary>
    int GetWindowProperty(nint display, nint window, nint property, nint expectedType, out nint actualType, out int actualFormat, out nint itemCount, out nint data);

    /// <summary>Frees a buffer returned by <see cref="GetWindowProperty"/>.</summary>
    void Free
        (nint data);
}
