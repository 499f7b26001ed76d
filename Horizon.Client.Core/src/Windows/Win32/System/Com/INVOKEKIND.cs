using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ne-oaidl-invokekind
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public enum INVOKEKIND : int {
	INVOKE_FUNC          = 1,
	INVOKE_PROPERTYGET   = 2,
	INVOKE_PROPERTYPUT   = 4,
	INVOKE_PROPERTYPUTREF = 8
}
