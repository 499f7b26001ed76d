/*
 * Root COM persistence interface with one method that reports the object's class ID.
 * IPersistStream and IMoniker redeclare it as their first slot.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-ipersist
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L5010-L5019
[ComImport, SupportedOSPlatform("windows5.0"), Guid("0000010C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IPersist {
    /// <summary>
    /// Writes the class ID through the pointer the caller supplies.
    /// </summary>
    unsafe void GetClassID(Guid* pClassID);
}
