using System.CodeDom.Compiler;
using Windows.Win32.System.Variant;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-dispparams
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct DISPPARAMS_unmanaged {
	public unsafe VARIANT_unmanaged* rgvarg;
	public unsafe int* rgdispidNamedArgs;
	public uint cArgs;
	public uint cNamedArgs;
}
