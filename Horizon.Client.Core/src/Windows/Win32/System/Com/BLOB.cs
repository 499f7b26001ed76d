using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/wtypesbase/ns-wtypesbase-blob
// https://github.com/microsoft/win32metadata/blob/5a3f380f9f0aabd29fe3054cbf8ea900bb924c1a/generation/WinSDK/RecompiledIdlHeaders/shared/wtypes.cs#L38-L44
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct BLOB {
    public uint cbSize;
    public unsafe byte* pBlobData;
}
