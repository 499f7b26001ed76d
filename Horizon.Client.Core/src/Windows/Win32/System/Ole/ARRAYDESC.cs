using System.CodeDom.Compiler;
using Windows.Win32.System.Com;

namespace Windows.Win32.System.Ole;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-arraydesc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct ARRAYDESC {
    public TYPEDESC tdescElem;
    public ushort cDims;
    public VariableLengthInlineArray<SAFEARRAYBOUND> rgbounds;
}
