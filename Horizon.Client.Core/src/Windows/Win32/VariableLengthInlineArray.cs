using System.CodeDom.Compiler;

namespace Windows.Win32;

/// <summary>
/// The first element of a trailing array whose length the native struct gives elsewhere.
/// </summary>
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public struct VariableLengthInlineArray<T> where T : unmanaged {
    public T e0;
}
