using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-gb/windows/win32/api/objidl/nn-objidl-ipersiststream
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L5021-L5050
[ComImport, SupportedOSPlatform("windows5.0"), Guid("00000109-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IPersistStream : IPersist {
	/// <summary>
	/// Redeclared with new so this interface's vtable starts with the inherited IPersist slot.
	/// </summary>
	new unsafe void GetClassID(Guid* pClassID);

	/// <returns><b>S_OK</b> if the object has changed since it was last saved; <b>S_FALSE</b> if it has not.</returns>
	[PreserveSig] new HRESULT IsDirty();

	new void Load(IStream pStm);

	new void Save(IStream pStm, BOOL fClearDirty);

	new void GetSizeMax(out ulong pcbSize);
}
