/*
 * Managed declaration of the COM moniker, an object that names another object and can be bound,
 * composed, compared and turned into a display name. Classic COM interop does not lay out
 * inherited members, so the IPersist and IPersistStream methods are redeclared first with new, in
 * base order, to keep every slot matching the native vtable. Binding calls take an IBindCtx for
 * per-operation state.
 */
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com;

// https://learn.microsoft.com/en-us/windows/win32/api/objidl/nn-objidl-imoniker
[ComImport, SupportedOSPlatform("windows5.0"), Guid("0000000F-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface IMoniker : IPersistStream {
	new unsafe void GetClassID(Guid* pClassID);

	[PreserveSig] new HRESULT IsDirty();

	new void Load(IStream pStm);

	new void Save(IStream pStm, BOOL fClearDirty);

	new void GetSizeMax(out ulong pcbSize);

	unsafe void BindToObject(IBindCtx pbc, IMoniker? pmkToLeft, Guid* riidResult, [MarshalAs(UnmanagedType.IUnknown)] out object ppvResult);

	unsafe void BindToStorage(IBindCtx pbc, IMoniker? pmkToLeft, Guid* riid, [MarshalAs(UnmanagedType.IUnknown)] out object ppvObj);

	void Reduce(IBindCtx pbc, uint dwReduceHowFar, ref IMoniker? ppmkToLeft, out IMoniker? ppmkReduced);

	void ComposeWith(IMoniker pmkRight, BOOL fOnlyIfNotGeneric, out IMoniker? ppmkComposite);

	void Enum(BOOL fForward, out IEnumMoniker ppenumMoniker);

	/// <summary>
	/// PreserveSig lets S_FALSE, meaning not equal, reach the caller instead of being lost.
	/// </summary>
	[PreserveSig] HRESULT IsEqual(IMoniker pmkOtherMoniker);

	void Hash(out uint pdwHash);

	[PreserveSig] HRESULT IsRunning(IBindCtx pbc, IMoniker? pmkToLeft, IMoniker? pmkNewlyRunning);

	unsafe void GetTimeOfLastChange(IBindCtx pbc, IMoniker? pmkToLeft, FILETIME* pFileTime);

	void Inverse(out IMoniker? ppmk);

	void CommonPrefixWith(IMoniker pmkOther, out IMoniker? ppmkPrefix);

	void RelativePathTo(IMoniker pmkOther, out IMoniker? ppmkRelPath);

	/// <summary>
	/// The callee allocates the display name, and the caller owns it and must free it with
	/// CoTaskMemFree.
	/// </summary>
	unsafe void GetDisplayName(IBindCtx pbc, IMoniker? pmkToLeft, PWSTR* ppszDisplayName);

	void ParseDisplayName(IBindCtx pbc, IMoniker? pmkToLeft, PWSTR pszDisplayName, out uint pchEaten, out IMoniker? ppmkOut);

	void IsSystemMoniker(out uint pdwMksys);
}
