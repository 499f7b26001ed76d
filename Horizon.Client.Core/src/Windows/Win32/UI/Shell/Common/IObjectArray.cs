using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Windows.Win32.UI.Shell.Common;

// https://learn.microsoft.com/en-us/windows/win32/api/objectarray/nn-objectarray-iobjectarray
[ComImport, SupportedOSPlatform("windows6.1"), Guid("92CA9DCD-5622-4BBA-A805-5E9F541BD8C9"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IObjectArray {
    void GetCount(out uint pcObjects);

    void GetAt(uint uiIndex, in Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
}
