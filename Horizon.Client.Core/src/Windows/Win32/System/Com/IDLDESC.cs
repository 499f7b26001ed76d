using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-idldesc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct IDLDESC {
	public UIntPtr dwReserved;
	public IDLFLAGS wIDLFlags;
}
