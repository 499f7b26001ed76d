using System.CodeDom.Compiler;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/oaidl/ns-oaidl-funcdesc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public unsafe struct FUNCDESC_unmanaged {
    public int memid;
    public int* lprgscode;
    public ELEMDESC_unmanaged* lprgelemdescParam;
    public FUNCKIND funckind;
    public INVOKEKIND invkind;
    public CALLCONV callconv;
    public short cParams;
    public short cParamsOpt;
    public short oVft;
    public short cScodes;
    public ELEMDESC_unmanaged elemdescFunc;
    public ushort wFuncFlags;
}
