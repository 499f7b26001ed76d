/*
 * Makes the COM interface structs callable by reading each function pointer from the native
 * object's vtable and calling it with the object's own address as the first argument. Each method
 * casts a vtable slot to an unmanaged stdcall function pointer that matches the native signature,
 * pins any ref, in or out argument with fixed so native code can write into it, and forwards raw
 * pointers. QueryInterface and the enumerator's Next return their HRESULT; the other methods turn
 * a failing HRESULT into an exception through ThrowOnFailure and return nothing. These structs
 * work only when reached through a pointer to the native object, never as copies.
 */
#pragma warning disable
#nullable disable
using System;
using System.Runtime.CompilerServices;
using Windows.Win32.Foundation;

// The vtable halves of the COM structs in GeneratedWin32Shims.cs and Human.Win32.cs: slot numbers
// follow the native interface declaration order.
namespace Windows.Win32.System.Com
{
    public unsafe partial struct IDispatch_unmanaged
    {
        /// <summary>
        /// Implements IComIID's static member by returning a reference to this interface's IID, so
        /// code that has only the type can get the interface ID.
        /// </summary>
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        /// <summary>
        /// The HRESULT is returned rather than thrown, because a refusal such as E_NOINTERFACE is
        /// an ordinary answer the caller must test. On success, ppvObject holds a pointer that
        /// carries a reference the caller owns.
        /// </summary>
        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            // Unsafe.AsPointer(ref this) gives the address of this struct, which is the native
            // object only when the struct was reached through a pointer; a copy would pass native
            // code a managed address with no object behind it.
            return ((delegate* unmanaged[Stdcall]<IDispatch_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((IDispatch_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 5 comes after IUnknown's three methods and IDispatch's GetTypeInfoCount and
        /// GetTypeInfo.
        /// </summary>
        public void GetIDsOfNames(Guid* riid, PWSTR* rgszNames, uint cNames, uint lcid, out int rgDispId)
        {
            // fixed stops the garbage collector from moving the out variable while native code
            // writes through its address.
            fixed (int* rgDispId_local = &rgDispId)
            {
                ((delegate* unmanaged[Stdcall]<IDispatch_unmanaged*, Guid*, PWSTR*, uint, uint, int*, HRESULT>)lpVtbl[5])((IDispatch_unmanaged*)Unsafe.AsPointer(ref this), riid, rgszNames, cNames, lcid, rgDispId_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 6. pDispParams is taken by in reference and pinned, so the arguments go over
        /// without a managed copy. pVarResult and pExcepInfo are pinned out targets that the callee
        /// fills. puArgErr stays a raw pointer, so a caller can pass null.
        /// </summary>
        public void Invoke(int dispIdMember, Guid* riid, uint lcid, DISPATCH_FLAGS wFlags, in DISPPARAMS_unmanaged pDispParams, out Windows.Win32.System.Variant.VARIANT_unmanaged pVarResult, out EXCEPINFO_unmanaged pExcepInfo, uint* puArgErr)
        {
            // One fixed block is needed per pinned variable, so they nest, and all three stay
            // pinned until the native call returns.
            fixed (DISPPARAMS_unmanaged* pDispParams_local = &pDispParams)
            {
                fixed (Windows.Win32.System.Variant.VARIANT_unmanaged* pVarResult_local = &pVarResult)
                {
                    fixed (EXCEPINFO_unmanaged* pExcepInfo_local = &pExcepInfo)
                    {
                        ((delegate* unmanaged[Stdcall]<IDispatch_unmanaged*, int, Guid*, uint, DISPATCH_FLAGS, DISPPARAMS_unmanaged*, Windows.Win32.System.Variant.VARIANT_unmanaged*, EXCEPINFO_unmanaged*, uint*, HRESULT>)lpVtbl[6])((IDispatch_unmanaged*)Unsafe.AsPointer(ref this), dispIdMember, riid, lcid, wFlags, pDispParams_local, pVarResult_local, pExcepInfo_local, puArgErr).ThrowOnFailure();
                    }
                }
            }
        }
    }

    public unsafe partial struct IStream_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        /// <summary>
        /// Same contract as IDispatch_unmanaged.QueryInterface: the HRESULT is handed back
        /// unchecked.
        /// </summary>
        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<IStream_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((IStream_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 12 counts ISequentialStream's Read and Write and IStream's Seek through
        /// UnlockRegion. The caller supplies the STATSTG; when grfStatFlag asks for the name, the
        /// callee allocates pwcsName and the caller frees it with CoTaskMemFree.
        /// </summary>
        public void Stat(STATSTG* pstatstg, uint grfStatFlag)
        {
            ((delegate* unmanaged[Stdcall]<IStream_unmanaged*, STATSTG*, uint, HRESULT>)lpVtbl[12])((IStream_unmanaged*)Unsafe.AsPointer(ref this), pstatstg, grfStatFlag).ThrowOnFailure();
        }
    }

    public unsafe partial struct ITypeComp_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<ITypeComp_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((ITypeComp_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 3 is ITypeComp's first method. ppTInfo and pBindPtr are pinned out targets, and
        /// pDescKind is caller memory that reports which member of the BINDPTR union was filled.
        /// </summary>
        public void Bind(PWSTR szName, uint lHashVal, ushort wFlags, out ITypeInfo_unmanaged* ppTInfo, DESCKIND* pDescKind, out BINDPTR_unmanaged pBindPtr)
        {
            // Pinning the ITypeInfo_unmanaged* variable gives native code the address where it
            // writes the found type info pointer.
            fixed (ITypeInfo_unmanaged** ppTInfo_local = &ppTInfo)
            {
                fixed (BINDPTR_unmanaged* pBindPtr_local = &pBindPtr)
                {
                    ((delegate* unmanaged[Stdcall]<ITypeComp_unmanaged*, PWSTR, uint, ushort, ITypeInfo_unmanaged**, DESCKIND*, BINDPTR_unmanaged*, HRESULT>)lpVtbl[3])((ITypeComp_unmanaged*)Unsafe.AsPointer(ref this), szName, lHashVal, wFlags, ppTInfo_local, pDescKind, pBindPtr_local).ThrowOnFailure();
                }
            }
        }
    }

    public unsafe partial struct ITypeInfo_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 3. The callee allocates the TYPEATTR and writes its address; the caller hands it
        /// back through ReleaseTypeAttr instead of freeing it.
        /// </summary>
        public void GetTypeAttr(TYPEATTR** ppTypeAttr)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, TYPEATTR**, HRESULT>)lpVtbl[3])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), ppTypeAttr).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 7. rgBstrNames points to a caller array with room for cMaxNames BSTRs, and pcNames
        /// reports how many were filled. Each filled BSTR belongs to the caller, who can free it
        /// with SysFreeStringSafeHandle.
        /// </summary>
        public void GetNames(int memid, Windows.Win32.Foundation.BSTR* rgBstrNames, uint cMaxNames, out uint pcNames)
        {
            fixed (uint* pcNames_local = &pcNames)
            {
                ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, int, Windows.Win32.Foundation.BSTR*, uint, uint*, HRESULT>)lpVtbl[7])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), memid, rgBstrNames, cMaxNames, pcNames_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 9. index selects one implemented interface of the type, and its flags are written
        /// into caller memory.
        /// </summary>
        public void GetImplTypeFlags(uint index, IMPLTYPEFLAGS* pImplTypeFlags)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, uint, IMPLTYPEFLAGS*, HRESULT>)lpVtbl[9])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), index, pImplTypeFlags).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 10. Unlike IDispatch's version in slot 5, it takes no riid or locale.
        /// </summary>
        public void GetIDsOfNames(PWSTR* rgszNames, uint cNames, out int pMemId)
        {
            fixed (int* pMemId_local = &pMemId)
            {
                ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, PWSTR*, uint, int*, HRESULT>)lpVtbl[10])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), rgszNames, cNames, pMemId_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 12. Each BSTR pointer is an optional out slot: passing null skips that string, and
        /// any string returned is the caller's to free. pdwHelpContext is an out parameter, so an
        /// address is always passed for it.
        /// </summary>
        public void GetDocumentation(int memid, Windows.Win32.Foundation.BSTR* pBstrName, Windows.Win32.Foundation.BSTR* pBstrDocString, out uint pdwHelpContext, Windows.Win32.Foundation.BSTR* pBstrHelpFile)
        {
            fixed (uint* pdwHelpContext_local = &pdwHelpContext)
            {
                ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, int, Windows.Win32.Foundation.BSTR*, Windows.Win32.Foundation.BSTR*, uint*, Windows.Win32.Foundation.BSTR*, HRESULT>)lpVtbl[12])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), memid, pBstrName, pBstrDocString, pdwHelpContext_local, pBstrHelpFile).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 13. Reports the DLL name, entry name and ordinal of a member of a module type.
        /// </summary>
        public void GetDllEntry(int memid, INVOKEKIND invKind, Windows.Win32.Foundation.BSTR* pBstrDllName, Windows.Win32.Foundation.BSTR* pBstrName, out ushort pwOrdinal)
        {
            fixed (ushort* pwOrdinal_local = &pwOrdinal)
            {
                ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, int, INVOKEKIND, Windows.Win32.Foundation.BSTR*, Windows.Win32.Foundation.BSTR*, ushort*, HRESULT>)lpVtbl[13])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), memid, invKind, pBstrDllName, pBstrName, pwOrdinal_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 15. ppv receives the member's address.
        /// </summary>
        public void AddressOfMember(int memid, INVOKEKIND invKind, void** ppv)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, int, INVOKEKIND, void**, HRESULT>)lpVtbl[15])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), memid, invKind, ppv).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 16. pUnkOuter is null unless the new object becomes part of an aggregate, and
        /// ppvObj receives an interface of type riid.
        /// </summary>
        public void CreateInstance(IUnknown* pUnkOuter, Guid* riid, void** ppvObj)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, IUnknown*, Guid*, void**, HRESULT>)lpVtbl[16])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), pUnkOuter, riid, ppvObj).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 17. The opcodes come back as a BSTR that the caller frees.
        /// </summary>
        public void GetMops(int memid, Windows.Win32.Foundation.BSTR* pBstrMops)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, int, Windows.Win32.Foundation.BSTR*, HRESULT>)lpVtbl[17])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), memid, pBstrMops).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 19. The native method returns void, so the function pointer type ends in void and
        /// there is nothing to check. Call it once for each TYPEATTR obtained from GetTypeAttr.
        /// </summary>
        public void ReleaseTypeAttr(TYPEATTR* pTypeAttr)
        {
            ((delegate* unmanaged[Stdcall]<ITypeInfo_unmanaged*, TYPEATTR*, void>)lpVtbl[19])((ITypeInfo_unmanaged*)Unsafe.AsPointer(ref this), pTypeAttr);
        }
    }

    public unsafe partial struct ITypeLib_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 5, after ITypeLib's GetTypeInfoCount and GetTypeInfo. Writes the TYPEKIND of the
        /// type at index into caller memory.
        /// </summary>
        public void GetTypeInfoType(uint index, TYPEKIND* pTKind)
        {
            ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, uint, TYPEKIND*, HRESULT>)lpVtbl[5])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), index, pTKind).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 6. Finds a type by its GUID; on success ppTinfo holds a pointer that carries a
        /// reference the caller owns.
        /// </summary>
        public void GetTypeInfoOfGuid(Guid* guid, out ITypeInfo_unmanaged* ppTinfo)
        {
            fixed (ITypeInfo_unmanaged** ppTinfo_local = &ppTinfo)
            {
                ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, Guid*, ITypeInfo_unmanaged**, HRESULT>)lpVtbl[6])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), guid, ppTinfo_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 7. Pair it with ReleaseTLibAttr, just as GetTypeAttr pairs with ReleaseTypeAttr.
        /// </summary>
        public void GetLibAttr(TLIBATTR** ppTLibAttr)
        {
            ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, TLIBATTR**, HRESULT>)lpVtbl[7])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), ppTLibAttr).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 9. An index of -1 asks for the library's own documentation instead of a type's; the
        /// BSTR rules match ITypeInfo_unmanaged.GetDocumentation.
        /// </summary>
        public void GetDocumentation(int index, Windows.Win32.Foundation.BSTR* pBstrName, Windows.Win32.Foundation.BSTR* pBstrDocString, out uint pdwHelpContext, Windows.Win32.Foundation.BSTR* pBstrHelpFile)
        {
            fixed (uint* pdwHelpContext_local = &pdwHelpContext)
            {
                ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, int, Windows.Win32.Foundation.BSTR*, Windows.Win32.Foundation.BSTR*, uint*, Windows.Win32.Foundation.BSTR*, HRESULT>)lpVtbl[9])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), index, pBstrName, pBstrDocString, pdwHelpContext_local, pBstrHelpFile).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 10. pfName receives a BOOL answer. szNameBuf is passed as a writable PWSTR because
        /// the callee may rewrite it to the stored spelling.
        /// </summary>
        public void IsName(PWSTR szNameBuf, uint lHashVal, BOOL* pfName)
        {
            ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, PWSTR, uint, BOOL*, HRESULT>)lpVtbl[10])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), szNameBuf, lHashVal, pfName).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 11. pcFound is read and written: on entry it is the most matches wanted, and on
        /// return the number found. ppTInfo and rgMemId each have room for one match.
        /// </summary>
        public void FindName(PWSTR szNameBuf, uint lHashVal, out ITypeInfo_unmanaged* ppTInfo, out int rgMemId, ref ushort pcFound)
        {
            fixed (ITypeInfo_unmanaged** ppTInfo_local = &ppTInfo)
            {
                fixed (int* rgMemId_local = &rgMemId)
                {
                    fixed (ushort* pcFound_local = &pcFound)
                    {
                        ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, PWSTR, uint, ITypeInfo_unmanaged**, int*, ushort*, HRESULT>)lpVtbl[11])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), szNameBuf, lHashVal, ppTInfo_local, rgMemId_local, pcFound_local).ThrowOnFailure();
                    }
                }
            }
        }

        /// <summary>
        /// Slot 12, which returns void like ReleaseTypeAttr. Frees a TLIBATTR obtained from
        /// GetLibAttr.
        /// </summary>
        public void ReleaseTLibAttr(TLIBATTR* pTLibAttr)
        {
            ((delegate* unmanaged[Stdcall]<ITypeLib_unmanaged*, TLIBATTR*, void>)lpVtbl[12])((ITypeLib_unmanaged*)Unsafe.AsPointer(ref this), pTLibAttr);
        }
    }

    public unsafe partial struct IUnknown
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        /// <summary>
        /// Slot 0 is QueryInterface in every COM vtable, so this cast matches every interface
        /// wrapped here.
        /// </summary>
        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<IUnknown*, Guid*, void**, HRESULT>)lpVtbl[0])((IUnknown*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }
    }}

namespace Windows.Win32.System.Com.StructuredStorage
{
    public unsafe partial struct IEnumSTATSTG_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<IEnumSTATSTG_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((IEnumSTATSTG_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 3. The HRESULT is returned because S_FALSE, a success code that ThrowOnFailure
        /// would let through, means fewer than celt items were fetched, which is the normal end of
        /// the enumeration. rgelt must have room for celt entries.
        /// </summary>
        public HRESULT Next(uint celt, STATSTG* rgelt, uint* pceltFetched)
        {
            return ((delegate* unmanaged[Stdcall]<IEnumSTATSTG_unmanaged*, uint, STATSTG*, uint*, HRESULT>)lpVtbl[3])((IEnumSTATSTG_unmanaged*)Unsafe.AsPointer(ref this), celt, rgelt, pceltFetched);
        }
    }

    public unsafe partial struct IStorage_unmanaged
    {
        static ref readonly Guid IComIID.Guid => ref IID_Guid;

        public HRESULT QueryInterface(Guid* riid, void** ppvObject)
        {
            return ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, Guid*, void**, HRESULT>)lpVtbl[0])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), riid, ppvObject);
        }

        /// <summary>
        /// Slot 3. grfMode is a set of STGM flags; on success ppstm holds a stream that carries a
        /// reference the caller owns.
        /// </summary>
        public void CreateStream(PWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStream_unmanaged* ppstm)
        {
            fixed (IStream_unmanaged** ppstm_local = &ppstm)
            {
                ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, STGM, uint, uint, IStream_unmanaged**, HRESULT>)lpVtbl[3])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, grfMode, reserved1, reserved2, ppstm_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 4. reserved1 is a raw pointer, unlike the other reserved arguments, and is passed
        /// through as given.
        /// </summary>
        public void OpenStream(PWSTR pwcsName, void* reserved1, STGM grfMode, uint reserved2, out IStream_unmanaged* ppstm)
        {
            fixed (IStream_unmanaged** ppstm_local = &ppstm)
            {
                ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, void*, STGM, uint, IStream_unmanaged**, HRESULT>)lpVtbl[4])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, reserved1, grfMode, reserved2, ppstm_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 5, the storage counterpart of CreateStream, with the same arguments.
        /// </summary>
        public void CreateStorage(PWSTR pwcsName, STGM grfMode, uint reserved1, uint reserved2, out IStorage_unmanaged* ppstg)
        {
            fixed (IStorage_unmanaged** ppstg_local = &ppstg)
            {
                ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, STGM, uint, uint, IStorage_unmanaged**, HRESULT>)lpVtbl[5])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, grfMode, reserved1, reserved2, ppstg_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 6. snbExclude is an SNB passed as ushort**, a null-terminated array of element
        /// names to leave out, and pstgPriority may be null.
        /// </summary>
        public void OpenStorage(PWSTR pwcsName, IStorage_unmanaged* pstgPriority, STGM grfMode, ushort** snbExclude, uint reserved, out IStorage_unmanaged* ppstg)
        {
            fixed (IStorage_unmanaged** ppstg_local = &ppstg)
            {
                ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, IStorage_unmanaged*, STGM, ushort**, uint, IStorage_unmanaged**, HRESULT>)lpVtbl[6])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, pstgPriority, grfMode, snbExclude, reserved, ppstg_local).ThrowOnFailure();
            }
        }

        /// <summary>
        /// Slot 7. rgiidExclude holds ciidExclude interface IDs whose data is not copied to
        /// pstgDest.
        /// </summary>
        public void CopyTo(uint ciidExclude, Guid* rgiidExclude, ushort** snbExclude, IStorage_unmanaged* pstgDest)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, uint, Guid*, ushort**, IStorage_unmanaged*, HRESULT>)lpVtbl[7])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), ciidExclude, rgiidExclude, snbExclude, pstgDest).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 8. grfFlags chooses whether the element is moved or copied into pstgDest.
        /// </summary>
        public void MoveElementTo(PWSTR pwcsName, IStorage_unmanaged* pstgDest, PWSTR pwcsNewName, uint grfFlags)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, IStorage_unmanaged*, PWSTR, uint, HRESULT>)lpVtbl[8])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, pstgDest, pwcsNewName, grfFlags).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 11, after Commit and Revert. The returned enumerator is read with
        /// IEnumSTATSTG_unmanaged.Next and carries a reference the caller must release.
        /// </summary>
        public void EnumElements(uint reserved1, void* reserved2, uint reserved3, out IEnumSTATSTG_unmanaged* ppenum)
        {
            fixed (IEnumSTATSTG_unmanaged** ppenum_local = &ppenum)
            {
                ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, uint, void*, uint, IEnumSTATSTG_unmanaged**, HRESULT>)lpVtbl[11])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), reserved1, reserved2, reserved3, ppenum_local).ThrowOnFailure();
            }
        }

        public void DestroyElement(PWSTR pwcsName)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, HRESULT>)lpVtbl[12])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 13. Renames an element within this storage only; moves between storages go through
        /// MoveElementTo.
        /// </summary>
        public void RenameElement(PWSTR pwcsOldName, PWSTR pwcsNewName)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, PWSTR, HRESULT>)lpVtbl[13])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsOldName, pwcsNewName).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 14. The three FILETIME pointers give the creation, access and modification times,
        /// and a null pointer leaves that time unchanged.
        /// </summary>
        public void SetElementTimes(PWSTR pwcsName, global::System.Runtime.InteropServices.ComTypes.FILETIME* pctime, global::System.Runtime.InteropServices.ComTypes.FILETIME* patime, global::System.Runtime.InteropServices.ComTypes.FILETIME* pmtime)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, PWSTR, global::System.Runtime.InteropServices.ComTypes.FILETIME*, global::System.Runtime.InteropServices.ComTypes.FILETIME*, global::System.Runtime.InteropServices.ComTypes.FILETIME*, HRESULT>)lpVtbl[14])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pwcsName, pctime, patime, pmtime).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 15. Stores clsid as the storage's class ID.
        /// </summary>
        public void SetClass(Guid* clsid)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, Guid*, HRESULT>)lpVtbl[15])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), clsid).ThrowOnFailure();
        }

        /// <summary>
        /// Slot 17, after SetStateBits in slot 16. The STATSTG buffer and name rules are the same
        /// as in IStream_unmanaged.Stat.
        /// </summary>
        public void Stat(STATSTG* pstatstg, uint grfStatFlag)
        {
            ((delegate* unmanaged[Stdcall]<IStorage_unmanaged*, STATSTG*, uint, HRESULT>)lpVtbl[17])((IStorage_unmanaged*)Unsafe.AsPointer(ref this), pstatstg, grfStatFlag).ThrowOnFailure();
        }
    }}
