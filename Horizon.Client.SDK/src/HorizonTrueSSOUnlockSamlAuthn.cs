using System.Runtime.InteropServices;

namespace Horizon.Client.SDK;

/// <summary>
/// The SAML unlock redirect; the event carries the URL as UTF-8 text.
/// </summary>
public class HorizonTrueSSOUnlockSamlAuthn(nint args)
{
    public string? Url { get; } = Marshal.PtrToStringUTF8(args);
}
