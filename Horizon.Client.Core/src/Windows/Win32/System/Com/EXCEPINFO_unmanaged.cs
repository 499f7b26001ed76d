using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-excepinfo
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70"), StructLayout(LayoutKind.Sequential)]
public struct EXCEPINFO_unmanaged {
    public ushort          wCode;
    public ushort          wReserved;
    public BSTR            bstrSource;
    public BSTR            bstrDescription;
    public BSTR            bstrHelpFile;
    public uint            dwHelpContext;
    public unsafe void*    pvReserved;
    public unsafe delegate* unmanaged[Stdcall]<EXCEPINFO_unmanaged*, HRESULT> pfnDeferredFillIn;
    public int             scode;
}
