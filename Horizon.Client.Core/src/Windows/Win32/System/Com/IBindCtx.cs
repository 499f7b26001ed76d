/*
 * Managed declaration of the COM bind context, which carries state through a moniker binding:
 * objects held until release, bind options, the running object table and named object parameters.
 * Methods without PreserveSig turn failure HRESULTs into exceptions.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-ibindctx
// https://github.com/microsoft/win32metadata/blob/main/generation/WinSDK/RecompiledIdlHeaders/um/objidl.cs#L750-L784
[ComImport, SupportedOSPlatform("windows5.0"), Guid("0000000E-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IBindCtx {
	/// <summary>
	/// An object registered here stays held until RevokeObjectBound or ReleaseBoundObjects releases
	/// it.
	/// </summary>
	void RegisterObjectBound([MarshalAs(UnmanagedType.IUnknown)] object punk);

	void RevokeObjectBound([MarshalAs(UnmanagedType.IUnknown)] object punk);

	void ReleaseBoundObjects();

	/// <summary>
	/// The caller must set cbStruct in the BIND_OPTS before this call.
	/// </summary>
	unsafe void SetBindOptions([In] BIND_OPTS* pbindopts);

	unsafe void GetBindOptions(BIND_OPTS* pbindopts);

	void GetRunningObjectTable(out IRunningObjectTable pprot);

	void RegisterObjectParam(PWSTR pszKey, [MarshalAs(UnmanagedType.IUnknown)] object punk);

	void GetObjectParam(PWSTR pszKey, [MarshalAs(UnmanagedType.IUnknown)] out object ppunk);

	void EnumObjectParam(out IEnumString ppenum);

	void RevokeObjectParam(PWSTR pszKey);
}
