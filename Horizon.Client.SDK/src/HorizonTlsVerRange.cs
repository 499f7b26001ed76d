using System.Runtime.InteropServices;

namespace Horizon.Client.SDK;

/// <summary>
/// The TLS versions the engine may use, passed to it by value as { int32 min; int32 max; }.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct HorizonTlsVerRange(HorizonTlsVersion minVer, HorizonTlsVersion maxVer)
{
    public HorizonTlsVersion MinVer = minVer;

    public HorizonTlsVersion MaxVer = maxVer;
}
