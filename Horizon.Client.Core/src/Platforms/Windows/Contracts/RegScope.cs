namespace Horizon.Client.Platforms.Windows.Contracts;

/// <summary>
/// The registry hives a policy is read from; ALL reads the user hive first, then the machine hive.
/// </summary>
[Flags]
public enum RegScope
{
    HKCU = 1,
    HKLM = 2,
    ALL = HKCU | HKLM,
}
