using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ne-oaidl-funckind
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum FUNCKIND : int {
	FUNC_VIRTUAL     = 0,
	FUNC_PUREVIRTUAL = 1,
	FUNC_NONVIRTUAL  = 2,
	FUNC_STATIC      = 3,
	FUNC_DISPATCH    = 4
}
