namespace Horizon.Client.SDK;

/// <summary>
/// Combined modifier value and virtual key value is used to trigger hotkey and disconnect the session through the callback.
/// And the hotkey must be combined with Control and/or Shift modifier.
/// For remote jump combo trigger
/// </summary>
/// <remarks>
/// If any of the hotkey is invalid (modifier not combined with ctrl and/or shift),
/// then the default hotkey combo (Ctrl+Alt) will be applied.
/// </remarks>
public struct HorizonHotKey
{
    /// <summary>
    /// Virtual key value.
    /// </summary>
    public uint Key { get; set; }
    /// <summary>
    /// Key modifier.
    /// </summary>
    public uint Modifier { get; set; }
}
