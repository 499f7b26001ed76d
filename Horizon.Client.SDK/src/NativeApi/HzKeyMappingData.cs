/*
 * Sequential pair of pointers with Pack 1, fromHost then toGuest; field order defines the native
 * layout.
 */
using System;

namespace Horizon.Client.SDK.NativeApi;

[System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack = 1)]
public struct HzKeyMappingData
{
    public System.IntPtr fromHost;

    public System.IntPtr toGuest;
}
