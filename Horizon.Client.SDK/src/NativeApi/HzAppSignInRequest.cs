using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

/// <summary>
/// The payload of the ShowAppSignInWindow event: show (a 4-byte flag) or hide the application's
/// sign-in window, and the size of its remote area.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct HzAppSignInRequest : HorizonAppSignInRequest
{
    public bool Show { get; set; }

    public double Width { get; set; }

    public double Height { get; set; }
}
