using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ne-oaidl-impltypeflags
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
[Flags] public enum IMPLTYPEFLAGS : int {
	IMPLTYPEFLAG_FDEFAULT      = 1,
	IMPLTYPEFLAG_FSOURCE       = 2,
	IMPLTYPEFLAG_FRESTRICTED   = 4,
	IMPLTYPEFLAG_FDEFAULTVTABLE = 0x800
}
