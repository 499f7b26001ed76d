/*
 * Sequential, 4-byte-packed pair of uint key and modifier, the shape RegisterHookedHotKey takes.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi;

[StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 4, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
public struct HzHotKey
{
    public uint key;

    public uint modifier;
}
