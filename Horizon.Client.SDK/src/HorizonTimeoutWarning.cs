/*
 * Reads the warning struct once from the pointer the engine passes and keeps the two values as
 * read-only properties.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK;

/// <summary>
/// Copies the broker's timeout warning, { int32 remainingSeconds; char16_t* message; }, at construction.
/// </summary>
public class HorizonTimeoutWarning
{
    /// <summary>
    /// Sequential with 4-byte packing; the message is marshalled as a UTF-16 string to match
    /// char16_t.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    private struct HzTimeoutWarning
    {
        public int remainingSeconds;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string message;
    }

    public HorizonTimeoutWarning(nint args)
    {
        // args must point to a struct with exactly this layout; it is read here and not kept.
        var warning = Marshal.PtrToStructure<HzTimeoutWarning>(args);
        RemainingSeconds = warning.remainingSeconds;
        WarningMessage = warning.message;
    }

    public int RemainingSeconds { get; }

    public string WarningMessage { get; }
}
