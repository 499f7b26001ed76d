/*
 * Wraps a native int as a WPARAM by reinterpreting its bits as unsigned.
 */
using Windows.Win32.Foundation;

namespace Horizon.Client.Platforms.Windows.Interop;

public static class WPARAMExtensions {
	public static unsafe WPARAM WPARAM(this nint wParam) => new WPARAM((nuint)wParam.ToPointer());
}
