using System.Runtime.InteropServices;
using System.Security;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.SDK;

/// <summary>
/// Copies the unlock request, { char16_t* name; char16_t* session; char16_t* token; }, at
/// construction; the token is kept only as a SecureString.
/// </summary>
public class HorizonSessionTrueSSOUnlock
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    private struct HzSessionTrueSSOUnlock
    {
        [MarshalAs(UnmanagedType.LPWStr)]
        public string name;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string session;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string token;
    }

    public HorizonSessionTrueSSOUnlock(nint args)
    {
        var unlock = Marshal.PtrToStructure<HzSessionTrueSSOUnlock>(args);
        Name = unlock.name;
        Session = unlock.session;
        Token = unlock.token.ToSecureString();
    }

    public string Name { get; }

    public string Session { get; }

    public SecureString Token { get; }
}
