/*
 * Managed declaration of the COM running object table, which maps monikers to live objects.
 * Register returns a cookie that later Revoke and NoteChangeTime calls must pass back.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-irunningobjecttable
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L685-L722
[ComImport, SupportedOSPlatform("windows5.0"), Guid("00000010-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IRunningObjectTable {
    /// <summary>
    /// Each successful Register needs a matching Revoke with the same pdwRegister cookie, or the
    /// entry stays in the table.
    /// </summary>
    void Register(ROT_FLAGS grfFlags, [MarshalAs(UnmanagedType.IUnknown)] object punkObject, IMoniker pmkObjectName, out uint pdwRegister);

    void Revoke(uint dwRegister);

    /// <summary>
    /// PreserveSig because S_FALSE means not running and must reach the caller.
    /// </summary>
    [PreserveSig] HRESULT IsRunning(IMoniker pmkObjectName);

    void GetObject(IMoniker pmkObjectName, [MarshalAs(UnmanagedType.IUnknown)] out object ppunkObject);

    unsafe void NoteChangeTime(uint dwRegister, [In] FILETIME* pfiletime);

    unsafe void GetTimeOfLastChange(IMoniker pmkObjectName, FILETIME* pfiletime);

    /// <summary>
    /// Enumerates the monikers of all currently registered objects.
    /// </summary>
    void EnumRunning(out IEnumMoniker ppenumMoniker);
}
