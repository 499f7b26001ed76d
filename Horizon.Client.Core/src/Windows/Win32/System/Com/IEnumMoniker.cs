/*
 * COM enumerator over monikers, as returned by IMoniker.Enum and IRunningObjectTable.EnumRunning.
 * Its method order must match the native vtable.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-ienummoniker
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L5328-L5353
[ComImport, SupportedOSPlatform("windows5.0"), Guid("00000102-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IEnumMoniker {
    /// <summary>
    /// PreserveSig keeps S_FALSE, meaning fewer than celt monikers came back. The marshaller sizes
    /// rgelt from celt through SizeParamIndex 0.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    unsafe HRESULT Next(uint celt, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0), Out] IMoniker[] rgelt, [Optional] uint* pceltFetched);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT Skip(uint celt);

    void Reset();

    void Clone(out IEnumMoniker ppenum);
}
