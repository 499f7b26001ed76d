/*
 * Explicit-layout union whose three pointer fields all sit at offset 0. A value holds only one
 * pointer, and the caller must already know which kind to read.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Windows.Win32.System.Com;

// https://github.com/microsoft/win32metadata/blob/5a3f380f9f0aabd29fe3054cbf8ea900bb924c1a/generation/WinSDK/RecompiledIdlHeaders/shared/oaidl.cs#L5759-L5767

[StructLayout(LayoutKind.Explicit), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct BINDPTR_unmanaged {
    [FieldOffset(0)] public unsafe FUNCDESC_unmanaged* lpfuncdesc;
    [FieldOffset(0)] public unsafe VARDESC_unmanaged* lpvardesc;
    [FieldOffset(0)] public unsafe ITypeComp_unmanaged* lptcomp;
}
