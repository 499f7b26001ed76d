using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace Windows.Win32.UI.Shell.Common;

// https://learn.microsoft.com/en-us/windows/win32/api/objectarray/nn-objectarray-iobjectcollection
[ComImport, SupportedOSPlatform("windows6.1"), Guid("5632B1A4-E38A-400A-928A-D4CD63230295"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IObjectCollection : IObjectArray {
    /// <summary>
    /// Redeclared with new so the vtable starts with the IObjectArray slots.
    /// </summary>
    new void GetCount(out uint pcObjects);

    new void GetAt(uint uiIndex, in Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

    void AddObject([MarshalAs(UnmanagedType.IUnknown)] object punk);
}
