using System.CodeDom.Compiler;
using System.Runtime.InteropServices;

namespace Windows.Win32.Foundation;

/// <summary>
/// Owns a BSTR and frees it with SysFreeString.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public class SysFreeStringSafeHandle : SafeHandle {
    private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(0L);

    public SysFreeStringSafeHandle() : base(INVALID_HANDLE_VALUE, true) {
    }

    public SysFreeStringSafeHandle(IntPtr preexistingHandle, bool ownsHandle = true) : base(INVALID_HANDLE_VALUE, ownsHandle) {
        this.SetHandle(preexistingHandle);
    }

    public override bool IsInvalid => this.handle == INVALID_HANDLE_VALUE;

    protected override bool ReleaseHandle() {
        Marshal.FreeBSTR(this.handle);
        return true;
    }
}
