using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ne-oaidl-idlflags
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70"), Flags]
public enum IDLFLAGS : ushort {
	IDLFLAG_NONE    = 0,
	IDLFLAG_FIN     = 1,
	IDLFLAG_FOUT    = 2,
	IDLFLAG_FLCID   = 4,
	IDLFLAG_FRETVAL = 8
}
