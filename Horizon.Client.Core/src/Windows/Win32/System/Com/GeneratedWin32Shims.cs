#pragma warning disable
#nullable disable
using System;
using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;

namespace Windows.Win32.System.Com
{
    [Guid("00020400-0000-0000-C000-000000000046")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct IDispatch_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x00020400, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void GetIDsOfNames(in Guid riid, Span<PWSTR> rgszNames, uint lcid, out int rgDispId)
        {
            fixed (PWSTR* _rgszNames = &rgszNames.GetPinnableReference())
            {
                fixed (Guid* riid2 = &riid)
                {
                    this.GetIDsOfNames(riid2, _rgszNames, (uint)rgszNames.Length, lcid, out rgDispId);
                }
            }
        }
        public void Invoke(int dispIdMember, in Guid riid, uint lcid, DISPATCH_FLAGS wFlags, in DISPPARAMS_unmanaged pDispParams, out Windows.Win32.System.Variant.VARIANT_unmanaged pVarResult, out EXCEPINFO_unmanaged pExcepInfo, uint* puArgErr)
        {
            fixed (Guid* riid2 = &riid)
            {
                this.Invoke(dispIdMember, riid2, lcid, wFlags, in pDispParams, out pVarResult, out pExcepInfo, puArgErr);
            }
        }
    }

    [Guid("0000000C-0000-0000-C000-000000000046")]
    [SupportedOSPlatform("windows5.0")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct IStream_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x0000000C, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void Stat(out STATSTG pstatstg, uint grfStatFlag)
        {
            fixed (STATSTG* pstatstg2 = &pstatstg)
            {
                this.Stat(pstatstg2, grfStatFlag);
            }
        }
    }

    [Guid("00020403-0000-0000-C000-000000000046")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct ITypeComp_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x00020403, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void Bind(PWSTR szName, uint lHashVal, ushort wFlags, out ITypeInfo_unmanaged* ppTInfo, out DESCKIND pDescKind, out BINDPTR_unmanaged pBindPtr)
        {
            fixed (DESCKIND* pDescKind2 = &pDescKind)
            {
                this.Bind(szName, lHashVal, wFlags, out ppTInfo, pDescKind2, out pBindPtr);
            }
        }
    }

    [Guid("00020401-0000-0000-C000-000000000046")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct ITypeInfo_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x00020401, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void GetTypeAttr(out TYPEATTR* ppTypeAttr)
        {
            fixed (TYPEATTR** ppTypeAttr2 = &ppTypeAttr)
            {
                this.GetTypeAttr(ppTypeAttr2);
            }
        }
        public void GetNames(int memid, out SysFreeStringSafeHandle rgBstrNames, uint cMaxNames, out uint pcNames)
        {
            Windows.Win32.Foundation.BSTR _rgBstrNames_local;
            this.GetNames(memid, &_rgBstrNames_local, cMaxNames, out pcNames);
            rgBstrNames = new SysFreeStringSafeHandle((IntPtr)_rgBstrNames_local, ownsHandle: true);
        }
        public void GetImplTypeFlags(uint index, out IMPLTYPEFLAGS pImplTypeFlags)
        {
            fixed (IMPLTYPEFLAGS* pImplTypeFlags2 = &pImplTypeFlags)
            {
                this.GetImplTypeFlags(index, pImplTypeFlags2);
            }
        }
        public void GetIDsOfNames(Span<PWSTR> rgszNames, out int pMemId)
        {
            fixed (PWSTR* _rgszNames = &rgszNames.GetPinnableReference())
            {
                this.GetIDsOfNames(_rgszNames, (uint)rgszNames.Length, out pMemId);
            }
        }
        public void GetDocumentation(int memid, out SysFreeStringSafeHandle pBstrName, out SysFreeStringSafeHandle pBstrDocString, out uint pdwHelpContext, out SysFreeStringSafeHandle pBstrHelpFile)
        {
            Windows.Win32.Foundation.BSTR pBstrName_local;
            Windows.Win32.Foundation.BSTR pBstrDocString_local;
            Windows.Win32.Foundation.BSTR pBstrHelpFile_local;
            this.GetDocumentation(memid, &pBstrName_local, &pBstrDocString_local, out pdwHelpContext, &pBstrHelpFile_local);
            pBstrName = new SysFreeStringSafeHandle((IntPtr)pBstrName_local, ownsHandle: true);
            pBstrDocString = new SysFreeStringSafeHandle((IntPtr)pBstrDocString_local, ownsHandle: true);
            pBstrHelpFile = new SysFreeStringSafeHandle((IntPtr)pBstrHelpFile_local, ownsHandle: true);
        }
        public void GetDllEntry(int memid, INVOKEKIND invKind, out SysFreeStringSafeHandle pBstrDllName, out SysFreeStringSafeHandle pBstrName, out ushort pwOrdinal)
        {
            Windows.Win32.Foundation.BSTR pBstrDllName_local;
            Windows.Win32.Foundation.BSTR pBstrName_local;
            this.GetDllEntry(memid, invKind, &pBstrDllName_local, &pBstrName_local, out pwOrdinal);
            pBstrDllName = new SysFreeStringSafeHandle((IntPtr)pBstrDllName_local, ownsHandle: true);
            pBstrName = new SysFreeStringSafeHandle((IntPtr)pBstrName_local, ownsHandle: true);
        }
        public void AddressOfMember(int memid, INVOKEKIND invKind, out void* ppv)
        {
            fixed (void** ppv2 = &ppv)
            {
                this.AddressOfMember(memid, invKind, ppv2);
            }
        }
        public void CreateInstance(IUnknown* pUnkOuter, in Guid riid, out void* ppvObj)
        {
            fixed (void** ppvObj2 = &ppvObj)
            {
                fixed (Guid* riid2 = &riid)
                {
                    this.CreateInstance(pUnkOuter, riid2, ppvObj2);
                }
            }
        }
        public void GetMops(int memid, out SysFreeStringSafeHandle pBstrMops)
        {
            Windows.Win32.Foundation.BSTR pBstrMops_local;
            this.GetMops(memid, &pBstrMops_local);
            pBstrMops = new SysFreeStringSafeHandle((IntPtr)pBstrMops_local, ownsHandle: true);
        }
        public void ReleaseTypeAttr(in TYPEATTR pTypeAttr)
        {
            fixed (TYPEATTR* pTypeAttr2 = &pTypeAttr)
            {
                this.ReleaseTypeAttr(pTypeAttr2);
            }
        }
    }

    [Guid("00020402-0000-0000-C000-000000000046")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct ITypeLib_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x00020402, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void GetTypeInfoType(uint index, out TYPEKIND pTKind)
        {
            fixed (TYPEKIND* pTKind2 = &pTKind)
            {
                this.GetTypeInfoType(index, pTKind2);
            }
        }
        public void GetTypeInfoOfGuid(in Guid guid, out ITypeInfo_unmanaged* ppTinfo)
        {
            fixed (Guid* guid2 = &guid)
            {
                this.GetTypeInfoOfGuid(guid2, out ppTinfo);
            }
        }
        public void GetLibAttr(out TLIBATTR* ppTLibAttr)
        {
            fixed (TLIBATTR** ppTLibAttr2 = &ppTLibAttr)
            {
                this.GetLibAttr(ppTLibAttr2);
            }
        }
        public void GetDocumentation(int index, out SysFreeStringSafeHandle pBstrName, out SysFreeStringSafeHandle pBstrDocString, out uint pdwHelpContext, out SysFreeStringSafeHandle pBstrHelpFile)
        {
            Windows.Win32.Foundation.BSTR pBstrName_local;
            Windows.Win32.Foundation.BSTR pBstrDocString_local;
            Windows.Win32.Foundation.BSTR pBstrHelpFile_local;
            this.GetDocumentation(index, &pBstrName_local, &pBstrDocString_local, out pdwHelpContext, &pBstrHelpFile_local);
            pBstrName = new SysFreeStringSafeHandle((IntPtr)pBstrName_local, ownsHandle: true);
            pBstrDocString = new SysFreeStringSafeHandle((IntPtr)pBstrDocString_local, ownsHandle: true);
            pBstrHelpFile = new SysFreeStringSafeHandle((IntPtr)pBstrHelpFile_local, ownsHandle: true);
        }
        public void IsName(ref Span<char> szNameBuf, uint lHashVal, out BOOL pfName)
        {
            if (szNameBuf != null && szNameBuf.LastIndexOf('\0') == -1)
            {
                throw new ArgumentException("Required null terminator missing.", "szNameBuf");
            }
            fixed (BOOL* pfName2 = &pfName)
            {
                fixed (char* _szNameBuf_local = &szNameBuf.GetPinnableReference())
                {
                    PWSTR szNameBuf2 = _szNameBuf_local;
                    this.IsName(szNameBuf2, lHashVal, pfName2);
                    szNameBuf = szNameBuf.Slice(0, szNameBuf2.Length);
                }
            }
        }
        public void FindName(ref Span<char> szNameBuf, uint lHashVal, out ITypeInfo_unmanaged* ppTInfo, out int rgMemId, ref ushort pcFound)
        {
            if (szNameBuf != null && szNameBuf.LastIndexOf('\0') == -1)
            {
                throw new ArgumentException("Required null terminator missing.", "szNameBuf");
            }
            fixed (char* _szNameBuf_local = &szNameBuf.GetPinnableReference())
            {
                PWSTR szNameBuf2 = _szNameBuf_local;
                this.FindName(szNameBuf2, lHashVal, out ppTInfo, out rgMemId, ref pcFound);
                szNameBuf = szNameBuf.Slice(0, szNameBuf2.Length);
            }
        }
        public void ReleaseTLibAttr(in TLIBATTR pTLibAttr)
        {
            fixed (TLIBATTR* pTLibAttr2 = &pTLibAttr)
            {
                this.ReleaseTLibAttr(pTLibAttr2);
            }
        }
    }

    [Guid("00000000-0000-0000-C000-000000000046")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct IUnknown : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x00000000, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }

        public struct Vtbl
        {
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, Guid*, void**, HRESULT> QueryInterface_1;
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, uint> AddRef_2;
            internal unsafe delegate* unmanaged[Stdcall]<IUnknown*, uint> Release_3;
        }
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public struct SAFEARRAY
    {
        public ushort cDims;
        public ADVANCED_FEATURE_FLAGS fFeatures;
        public uint cbElements;
        public uint cLocks;
        public unsafe void* pvData;
        public VariableLengthInlineArray<SAFEARRAYBOUND> rgsabound;

        public static unsafe int SizeOf(int count)
        {
            int num = sizeof(SAFEARRAY);
            if (count > 1)
            {
                num += checked((count - 1) * sizeof(SAFEARRAYBOUND));
            }
            else if (count < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            return num;
        }
    }

    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public struct STATSTG
    {
        public PWSTR pwcsName;
        public uint type;
        public ulong cbSize;
        public global::System.Runtime.InteropServices.ComTypes.FILETIME mtime;
        public global::System.Runtime.InteropServices.ComTypes.FILETIME ctime;
        public global::System.Runtime.InteropServices.ComTypes.FILETIME atime;
        public STGM grfMode;
        private uint _grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;

        public LOCKTYPE grfLocksSupported
        {
            get
            {
                return (LOCKTYPE)_grfLocksSupported;
            }
            set
            {
                _grfLocksSupported = (uint)value;
            }
        }
    }
}

namespace Windows.Win32.System.Com.StructuredStorage
{
    [Guid("0000000D-0000-0000-C000-000000000046")]
    [SupportedOSPlatform("windows5.0")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct IEnumSTATSTG_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x0000000D, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void Next(Span<STATSTG> rgelt, uint* pceltFetched)
        {
            fixed (STATSTG* _rgelt = &rgelt.GetPinnableReference())
            {
                this.Next((uint)rgelt.Length, _rgelt, pceltFetched);
            }
        }
    }

    [Guid("0000000B-0000-0000-C000-000000000046")]
    [SupportedOSPlatform("windows5.0")]
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
    public unsafe partial struct IStorage_unmanaged : IComIID
    {
        private void** lpVtbl;

        public static readonly Guid IID_Guid = new Guid(0x0000000B, 0x0000, 0x0000, 0xC0, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x46);

        public HRESULT QueryInterface(in Guid riid, out void* ppvObject)
        {
            fixed (void** ppvObject2 = &ppvObject)
            {
                fixed (Guid* riid2 = &riid)
                {
                    return this.QueryInterface(riid2, ppvObject2);
                }
            }
        }
        public void CreateStream(string pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStream_unmanaged* ppstm)
        {
            fixed (char* _pwcsName_local = pwcsName)
            {
                this.CreateStream(_pwcsName_local, grfMode, reserved1, reserved2, out ppstm);
            }
        }
        public void OpenStream(string pwcsName, STGM grfMode, uint reserved2, out IStream_unmanaged* ppstm)
        {
            fixed (char* _pwcsName_local = pwcsName)
            {
                this.OpenStream(_pwcsName_local, null, grfMode, reserved2, out ppstm);
            }
        }
        public void CreateStorage(string pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStorage_unmanaged* ppstg)
        {
            fixed (char* _pwcsName_local = pwcsName)
            {
                this.CreateStorage(_pwcsName_local, grfMode, reserved1, reserved2, out ppstg);
            }
        }
        public void OpenStorage(string pwcsName, IStorage_unmanaged* pstgPriority, STGM grfMode, in ushort* snbExclude, uint reserved, out IStorage_unmanaged* ppstg)
        {
            fixed (ushort** snbExclude2 = &snbExclude)
            {
                fixed (char* _pwcsName_local = pwcsName)
                {
                    this.OpenStorage(_pwcsName_local, pstgPriority, grfMode, snbExclude2, reserved, out ppstg);
                }
            }
        }
        public void CopyTo(ReadOnlySpan<Guid> rgiidExclude, ushort** snbExclude, IStorage_unmanaged* pstgDest)
        {
            fixed (Guid* _rgiidExclude = &rgiidExclude.GetPinnableReference())
            {
                this.CopyTo((uint)rgiidExclude.Length, _rgiidExclude, snbExclude, pstgDest);
            }
        }
        public void MoveElementTo(string pwcsName, IStorage_unmanaged* pstgDest, string pwcsNewName, uint grfFlags)
        {
            fixed (char* _pwcsNewName_local = pwcsNewName)
            {
                fixed (char* _pwcsName_local = pwcsName)
                {
                    this.MoveElementTo(_pwcsName_local, pstgDest, _pwcsNewName_local, grfFlags);
                }
            }
        }
        public void EnumElements(out IEnumSTATSTG_unmanaged* ppenum)
        {
            this.EnumElements(0, null, 0, out ppenum);
        }
        public void DestroyElement(string pwcsName)
        {
            fixed (char* _pwcsName_local = pwcsName)
            {
                this.DestroyElement(_pwcsName_local);
            }
        }
        public void RenameElement(string pwcsOldName, string pwcsNewName)
        {
            fixed (char* _pwcsNewName_local = pwcsNewName)
            {
                fixed (char* _pwcsOldName_local = pwcsOldName)
                {
                    this.RenameElement(_pwcsOldName_local, _pwcsNewName_local);
                }
            }
        }
        public void SetElementTimes(string pwcsName, in global::System.Runtime.InteropServices.ComTypes.FILETIME pctime, in global::System.Runtime.InteropServices.ComTypes.FILETIME patime, in global::System.Runtime.InteropServices.ComTypes.FILETIME pmtime)
        {
            fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* pmtime2 = &pmtime)
            {
                fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* patime2 = &patime)
                {
                    fixed (global::System.Runtime.InteropServices.ComTypes.FILETIME* pctime2 = &pctime)
                    {
                        fixed (char* _pwcsName_local = pwcsName)
                        {
                            this.SetElementTimes(_pwcsName_local, pctime2, patime2, pmtime2);
                        }
                    }
                }
            }
        }
        public void SetClass(in Guid clsid)
        {
            fixed (Guid* clsid2 = &clsid)
            {
                this.SetClass(clsid2);
            }
        }
        public void Stat(out STATSTG pstatstg, uint grfStatFlag)
        {
            fixed (STATSTG* pstatstg2 = &pstatstg)
            {
                this.Stat(pstatstg2, grfStatFlag);
            }
        }
    }
}
