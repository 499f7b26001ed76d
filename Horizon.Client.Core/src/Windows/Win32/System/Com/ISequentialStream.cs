/*
 * Minimal COM byte stream of raw, untyped reads and writes, serving as a base for stream
 * interfaces.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-gb/windows/win32/api/objidlbase/nn-objidlbase-isequentialstream
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidlbase.cs#L229-L232
[ComImport, SupportedOSPlatform("windows5.0"), Guid("0c733a30-2a1c-11ce-ade5-00aa0044773d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface ISequentialStream {
	/// <summary>
	/// PreserveSig keeps S_FALSE from partial reads. Compare *pcbRead with cb, or pass null for
	/// pcbRead when the count is not needed.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig)]
	unsafe HRESULT Read(void* pv, uint cb, [Optional] uint* pcbRead);

	[MethodImpl(MethodImplOptions.PreserveSig)]
	unsafe HRESULT Write(void* pv, uint cb, [Optional] uint* pcbWritten);
}
