/*
 * COM enumerator over wide strings, as handed out by IBindCtx.EnumObjectParam.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-ienumstring
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/shared/objidl.cs#L5723-L5756
[ComImport, SupportedOSPlatform("windows5.0"), Guid("00000101-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IEnumString {
    /// <summary>
    /// rgelt points to caller storage for celt PWSTR values. The callee allocates each returned
    /// string, and the caller must free it with CoTaskMemFree. S_FALSE signals a short batch.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    unsafe HRESULT Next(uint celt, PWSTR* rgelt, [Optional] uint* pceltFetched);

    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT Skip(uint celt);

    void Reset();

    void Clone(out IEnumString ppenum);
}
