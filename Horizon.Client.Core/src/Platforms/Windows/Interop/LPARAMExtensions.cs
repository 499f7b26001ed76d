/*
 * Wraps a native int as an LPARAM and splits it into the signed 16-bit halves that packed
 * window-message coordinates use.
 */
using Avalonia;
using Windows.Win32.Foundation;

namespace Horizon.Client.Platforms.Windows.Interop;

public static class LPARAMExtensions {
	public static LPARAM LPARAM(this nint lParam) => new LPARAM(lParam);

	/// <summary>
	/// The cast to short sign-extends, so a low word of 0xFFFE gives -2 and points left of or above
	/// the origin stay negative.
	/// </summary>
	public static int LoWord(this LPARAM lParam) => (short)(lParam.Value & 0xFFFF);
	public static int HiWord(this LPARAM lParam) => (short)(lParam.Value >> 16);

	public static int X(this LPARAM lParam) => lParam.LoWord();
	public static int Y(this LPARAM lParam) => lParam.HiWord();
}
