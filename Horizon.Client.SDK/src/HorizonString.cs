using System.Runtime.InteropServices;

namespace Horizon.Client.SDK;

/// <summary>
/// Reads engine text; a null pointer gives null.
/// </summary>
internal static class HorizonString
{
    internal static string? UTF8(nint text) => Marshal.PtrToStringUTF8(text);
}
