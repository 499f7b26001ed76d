using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/ns-objidl-bind_opts
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L753-L759
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct BIND_OPTS {
	public uint cbStruct;
	public uint grfFlags;
	public uint grfMode;
	public uint dwTickCountDeadline;
}
