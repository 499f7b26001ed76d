/*
 * Gives RECT sizes as right minus left and bottom minus top, so left 10 and right 110 give a width
 * of 100, and converts it to an Avalonia Rect.
 */
using Windows.Win32.Foundation;
using Avalonia;

namespace Horizon.Client.Platforms.Windows.Interop;

public static class RECTExtensions {
	public static int Width(this RECT rect) => rect.right - rect.left;
	public static int Height(this RECT rect) => rect.bottom - rect.top;

	public static Rect ToRect(this RECT rect) => new Rect(rect.X, rect.Y, rect.Width(), rect.Height());
}
