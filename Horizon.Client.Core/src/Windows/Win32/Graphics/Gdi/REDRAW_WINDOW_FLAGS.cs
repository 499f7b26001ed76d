// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/winuser.cs#L1817-L1828

using System.CodeDom.Compiler;

namespace Windows.Win32.Graphics.Gdi;

/// <summary>
/// Each member is a single bit, so values combine with bitwise OR; for example RDW_INVALIDATE |
/// RDW_ERASE gives 0x0005. Some members come in opposing pairs, such as RDW_INVALIDATE and
/// RDW_VALIDATE.
/// </summary>
[Flags, GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum REDRAW_WINDOW_FLAGS : uint {
    RDW_INVALIDATE      = 0x0001U,
    RDW_INTERNALPAINT   = 0x0002U,
    RDW_ERASE           = 0x0004U,
    RDW_VALIDATE        = 0x0008U,
    RDW_NOINTERNALPAINT = 0x0010U,
    RDW_NOERASE         = 0x0020U,
    RDW_NOCHILDREN      = 0x0040U,
    RDW_ALLCHILDREN     = 0x0080U,
    RDW_UPDATENOW       = 0x0100U,
    RDW_ERASENOW        = 0x0200U,
    RDW_FRAME           = 0x0400U,
    RDW_NOFRAME         = 0x0800U
}
