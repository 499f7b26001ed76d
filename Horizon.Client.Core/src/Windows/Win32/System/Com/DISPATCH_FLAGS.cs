using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ne-oaidl-dispatch_flags
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
[SuppressMessage("Roslynator", "RCS1135: Declare enum member with zero value (when enum has FlagsAttribute)")]
[Flags] public enum DISPATCH_FLAGS : ushort {
	DISPATCH_METHOD         = 1,
	DISPATCH_PROPERTYGET    = 2,
	DISPATCH_PROPERTYPUT    = 4,
	DISPATCH_PROPERTYPUTREF = 8
}
