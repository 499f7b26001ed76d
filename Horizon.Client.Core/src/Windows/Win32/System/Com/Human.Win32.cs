/*
 * Declares managed mirrors of COM and structured-storage types so managed code can call a COM
 * stream through an interface and read or write native structures in place. IStream is a
 * COM-imported interface whose member order fixes which vtable slot each call uses, and the enums
 * supply its mode and flag arguments. The structs copy native field order so pointers to them can
 * cross the boundary unchanged; several hold explicit-layout unions whose valid member is chosen
 * by a tag field such as vt or varkind, which must be read before any member. The counted arrays
 * in StructuredStorage pair an element count with a pointer and serve as the vector payloads of
 * PROPVARIANT.
 */
namespace Windows.Win32.System.Com
{
    /// <summary>
    /// The GuidAttribute is the interface identifier the runtime uses in QueryInterface when a COM
    /// object is cast to this interface. InterfaceIsIUnknown puts the first member right after the
    /// three IUnknown slots. A ComImport interface does not inherit its base's slots, so Read and
    /// Write are redeclared with new to fill the first two. Every member must keep its position,
    /// because each position maps to a fixed vtable slot and reordering would call the wrong native
    /// method.
    /// </summary>
    [global::System.Runtime.InteropServices.ComImportAttribute()]
    [global::System.Runtime.InteropServices.GuidAttribute("0000000C-0000-0000-C000-000000000046")]
    [
        global::System.Runtime.InteropServices.InterfaceTypeAttribute(
            global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown
        )
    ]
    [global::System.Runtime.Versioning.SupportedOSPlatformAttribute("windows5.0")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public interface IStream : Windows.Win32.System.Com.ISequentialStream
    {
        /// <summary>
        /// PreserveSig hands back the raw HRESULT instead of throwing, so success codes other than
        /// S_OK reach the caller unchanged and must be checked. pv must point to at least cb
        /// writable bytes. pcbRead may be null; when given, it receives the count actually read,
        /// for example 100 when 4096 bytes are asked for but only 100 remain.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(
            global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig
        )]
        unsafe new global::Windows.Win32.Foundation.HRESULT Read(
            void* pv,
            uint cb,
            [global::System.Runtime.InteropServices.OptionalAttribute()] uint* pcbRead
        );

        /// <summary>
        /// Like Read, this returns the HRESULT directly. It takes cb bytes from pv, and the
        /// optional pcbWritten receives how many were accepted, so comparing it with cb detects a
        /// partial write.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImplAttribute(
            global::System.Runtime.CompilerServices.MethodImplOptions.PreserveSig
        )]
        unsafe new global::Windows.Win32.Foundation.HRESULT Write(
            void* pv,
            uint cb,
            [global::System.Runtime.InteropServices.OptionalAttribute()] uint* pcbWritten
        );

        /// <summary>
        /// Without PreserveSig, a failing HRESULT is turned into an exception and the method
        /// returns nothing. dlibMove is signed, so a negative value moves backward from Current or
        /// End. SeekOrigin's Begin, Current and End are 0, 1 and 2, matching the native origin
        /// codes. For example, on a 100-byte stream, Seek(-10, End, &amp;pos) leaves pos at 90.
        /// plibNewPosition may be null.
        /// </summary>
        unsafe void Seek(
            long dlibMove,
            global::System.IO.SeekOrigin dwOrigin,
            [global::System.Runtime.InteropServices.OptionalAttribute()] ulong* plibNewPosition
        );

        /// <summary>
        /// Sets the stream length to libNewSize bytes; as with the other non-PreserveSig members,
        /// failure surfaces as an exception.
        /// </summary>
        void SetSize(ulong libNewSize);

        /// <summary>
        /// Copies up to cb bytes from this stream's current position into pstm at its current
        /// position. Either counter pointer may be null. When both are given, they can differ if
        /// the target accepts fewer bytes than were read. Passing ulong.MaxValue as cb copies
        /// through to the end of the source.
        /// </summary>
        unsafe void CopyTo(
            Windows.Win32.System.Com.IStream pstm,
            ulong cb,
            [global::System.Runtime.InteropServices.OptionalAttribute()] ulong* pcbRead,
            [global::System.Runtime.InteropServices.OptionalAttribute()] ulong* pcbWritten
        );

        /// <summary>
        /// MarshalAs U4 sends the STGC bits as an unsigned 32-bit value. For a stream opened with
        /// STGM_TRANSACTED, this publishes pending changes; STGC_DEFAULT (0) commits without extra
        /// conditions.
        /// </summary>
        void Commit(
            [global::System.Runtime.InteropServices.MarshalAsAttribute(
                global::System.Runtime.InteropServices.UnmanagedType.U4
            )]
            global::Windows.Win32.System.Com.STGC grfCommitFlags
        );

        /// <summary>
        /// For a transacted stream, discards every change made since the last Commit.
        /// </summary>
        void Revert();

        /// <summary>
        /// Locks the byte range that starts at libOffset and spans cb bytes; offset 512 with cb 256
        /// covers bytes 512 through 767. dwLockType carries a single LOCKTYPE value, sent as a
        /// 32-bit unsigned integer.
        /// </summary>
        void LockRegion(
            ulong libOffset,
            ulong cb,
            [global::System.Runtime.InteropServices.MarshalAsAttribute(
                global::System.Runtime.InteropServices.UnmanagedType.U4
            )]
            global::Windows.Win32.System.Com.LOCKTYPE dwLockType
        );

        /// <summary>
        /// Releases a region locked by LockRegion. The lock type arrives here as a plain uint, so
        /// callers cast the same LOCKTYPE value and pass the same offset and count they locked
        /// with.
        /// </summary>
        void UnlockRegion(ulong libOffset, ulong cb, uint dwLockType);

        /// <summary>
        /// The caller allocates the STATSTG that pstatstg points to. With STATFLAG_DEFAULT, the
        /// name field receives an allocated string that the caller frees with CoTaskMemFree;
        /// STATFLAG_NONAME skips that allocation.
        /// </summary>
        unsafe void Stat(
            global::Windows.Win32.System.Com.STATSTG* pstatstg,
            [global::System.Runtime.InteropServices.MarshalAsAttribute(
                global::System.Runtime.InteropServices.UnmanagedType.U4
            )]
            global::Windows.Win32.System.Com.STATFLAG grfStatFlag
        );

        /// <summary>
        /// Produces a second stream over the same bytes, with its own seek pointer starting at this
        /// stream's current position. The out parameter receives the new object already wrapped for
        /// managed use.
        /// </summary>
        void Clone(out Windows.Win32.System.Com.IStream ppstm);
    }

    /// <summary>
    /// Each member is a distinct bit, but the enum has no FlagsAttribute; LockRegion receives one
    /// value per call.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum LOCKTYPE : int
    {
        LOCK_WRITE = 1,
        LOCK_EXCLUSIVE = 2,
        LOCK_ONLYONCE = 4,
    }

    /// <summary>
    /// Marked Flags, so the two bits combine: 1 | 2 = 3 asks for both behaviours.
    /// </summary>
    [global::System.FlagsAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum ROT_FLAGS : uint
    {
        ROTFLAGS_REGISTRATIONKEEPSALIVE = 1u,
        ROTFLAGS_ALLOWANYCLIENT = 2u,
    }

    /// <summary>
    /// Values rise with the protection applied, from NONE (1) to PKT_PRIVACY (6), so a numeric
    /// comparison orders them by strength. DEFAULT (0) leaves the choice to COM's negotiation.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum RPC_C_AUTHN_LEVEL : uint
    {
        RPC_C_AUTHN_LEVEL_DEFAULT = 0u,
        RPC_C_AUTHN_LEVEL_NONE = 1u,
        RPC_C_AUTHN_LEVEL_CONNECT = 2u,
        RPC_C_AUTHN_LEVEL_CALL = 3u,
        RPC_C_AUTHN_LEVEL_PKT = 4u,
        RPC_C_AUTHN_LEVEL_PKT_INTEGRITY = 5u,
        RPC_C_AUTHN_LEVEL_PKT_PRIVACY = 6u,
    }

    /// <summary>
    /// Values rise with the rights granted to the server acting for the client, from ANONYMOUS (1)
    /// to DELEGATE (4); DEFAULT (0) leaves the choice to COM.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum RPC_C_IMP_LEVEL : uint
    {
        RPC_C_IMP_LEVEL_DEFAULT = 0u,
        RPC_C_IMP_LEVEL_ANONYMOUS = 1u,
        RPC_C_IMP_LEVEL_IDENTIFY = 2u,
        RPC_C_IMP_LEVEL_IMPERSONATE = 3u,
        RPC_C_IMP_LEVEL_DELEGATE = 4u,
    }

    /// <summary>
    /// Describes one dimension of a safe array. Valid indices run from lLbound to lLbound +
    /// cElements - 1, so cElements 5 with lLbound 1 gives indices 1 through 5. Because lLbound is
    /// signed, negative lower bounds are allowed, and cElements 0 means the dimension is empty.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct SAFEARRAYBOUND
    {
        public uint cElements;
        public int lLbound;
    }

    /// <summary>
    /// One entry in the array of authentication services handed to COM security initialization.
    /// pPrincipalName is a raw pointer, so the string must stay alive while COM uses it. hr is an
    /// output slot where COM stores the result of registering that service.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct SOLE_AUTHENTICATION_SERVICE
    {
        public uint dwAuthnSvc;
        public uint dwAuthzSvc;
        public Windows.Win32.Foundation.PWSTR pPrincipalName;
        public Windows.Win32.Foundation.HRESULT hr;
    }

    /// <summary>
    /// Passed to Stat. DEFAULT (0) asks for the name, which then has to be freed, while NONAME
    /// avoids that allocation.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum STATFLAG : int
    {
        STATFLAG_DEFAULT = 0,
        STATFLAG_NONAME = 1,
        STATFLAG_NOOPEN = 2,
    }

    /// <summary>
    /// Flags that can be ORed: STGC_OVERWRITE | STGC_ONLYIFCURRENT is 3, and STGC_DEFAULT (0) adds
    /// nothing.
    /// </summary>
    [global::System.FlagsAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum STGC : int
    {
        STGC_DEFAULT = 0,
        STGC_OVERWRITE = 1,
        STGC_ONLYIFCURRENT = 2,
        STGC_DANGEROUSLYCOMMITMERELYTODISKCACHE = 4,
        STGC_CONSOLIDATE = 8,
    }

    /// <summary>
    /// Packs several fields into one uint. The low bits hold the access mode (READ 0, WRITE 1,
    /// READWRITE 2), bits 4 to 6 hold the sharing mode (16 to 64), and higher bits hold options.
    /// Several members are 0 (DIRECT, READ, FAILIFTHERE), so HasFlag on them is always true.
    /// SHARE_DENY_READ (48) contains the bits of both SHARE_EXCLUSIVE (16) and SHARE_DENY_WRITE
    /// (32), so sharing is compared as a masked value, not bit by bit. For example, READWRITE |
    /// SHARE_EXCLUSIVE | CREATE is 2 + 16 + 4096 = 4114.
    /// </summary>
    [global::System.FlagsAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum STGM : uint
    {
        STGM_DIRECT = 0u,
        STGM_TRANSACTED = 65536u,
        STGM_SIMPLE = 134217728u,
        STGM_READ = 0u,
        STGM_WRITE = 1u,
        STGM_READWRITE = 2u,
        STGM_SHARE_DENY_NONE = 64u,
        STGM_SHARE_DENY_READ = 48u,
        STGM_SHARE_DENY_WRITE = 32u,
        STGM_SHARE_EXCLUSIVE = 16u,
        STGM_PRIORITY = 262144u,
        STGM_DELETEONRELEASE = 67108864u,
        STGM_NOSCRATCH = 1048576u,
        STGM_CREATE = 4096u,
        STGM_CONVERT = 131072u,
        STGM_FAILIFTHERE = 0u,
        STGM_NOSNAPSHOT = 2097152u,
        STGM_DIRECT_SWMR = 4194304u,
    }

    /// <summary>
    /// Names the platform a type library was built for; it is read from TLIBATTR.syskind.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum SYSKIND : int
    {
        SYS_WIN16 = 0,
        SYS_WIN32 = 1,
        SYS_MAC = 2,
        SYS_WIN64 = 3,
    }

    /// <summary>
    /// Attributes of a whole type library: guid identifies it, lcid is its locale, the version is
    /// split into major and minor parts, and wLibFlags is a bit set.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct TLIBATTR
    {
        public global::System.Guid guid;
        public uint lcid;
        public Windows.Win32.System.Com.SYSKIND syskind;
        public ushort wMajorVerNum;
        public ushort wMinorVerNum;
        public ushort wLibFlags;
    }

    /// <summary>
    /// Attributes of one type description. cFuncs, cVars and cImplTypes bound the zero-based
    /// indexes for per-member lookups, so cFuncs 3 allows function indexes 0 to 2. cbSizeVft and
    /// cbSizeInstance are sizes in bytes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct TYPEATTR
    {
        public global::System.Guid guid;
        public uint lcid;
        public uint dwReserved;
        public int memidConstructor;
        public int memidDestructor;
        public Windows.Win32.Foundation.PWSTR lpstrSchema;
        public uint cbSizeInstance;
        public Windows.Win32.System.Com.TYPEKIND typekind;
        public ushort cFuncs;
        public ushort cVars;
        public ushort cImplTypes;
        public ushort cbSizeVft;
        public ushort cbAlignment;
        public ushort wTypeFlags;
        public ushort wMajorVerNum;
        public ushort wMinorVerNum;
        /// <summary>
        /// Meaningful only when typekind is TKIND_ALIAS, where it describes the aliased type.
        /// </summary>
        public Windows.Win32.System.Com.TYPEDESC tdescAlias;
        public Windows.Win32.System.Com.IDLDESC idldescType;
    }

    /// <summary>
    /// vt chooses which union member holds data. VT_PTR and VT_SAFEARRAY use lptdesc, a nested
    /// description, so a pointer to a pointer to int is two levels deep. VT_CARRAY uses lpadesc,
    /// and VT_USERDEFINED uses hreftype. For other vt values, the union carries nothing.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct TYPEDESC
    {
        public Windows.Win32.System.Com.TYPEDESC._Anonymous_e__Union Anonymous;
        public Windows.Win32.System.Variant.VARENUM vt;

        /// <summary>
        /// All three members share offset 0, so writing one overwrites the others. The union is
        /// pointer-sized, because the 4-byte hreftype fits inside either pointer.
        /// </summary>
        [global::System.Runtime.InteropServices.StructLayoutAttribute(
            global::System.Runtime.InteropServices.LayoutKind.Explicit
        )]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
            "Microsoft.Windows.CsWin32",
            "0.3.106+a37a0b4b70"
        )]
        public struct _Anonymous_e__Union
        {
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public unsafe Windows.Win32.System.Com.TYPEDESC* lptdesc;

            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public unsafe Windows.Win32.System.Ole.ARRAYDESC* lpadesc;

            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public uint hreftype;
        }
    }

    /// <summary>
    /// TKIND_MAX (8) equals the number of kinds listed before it. It is not a kind itself and
    /// serves only as an upper bound when validating a value.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum TYPEKIND : int
    {
        TKIND_ENUM = 0,
        TKIND_RECORD = 1,
        TKIND_MODULE = 2,
        TKIND_INTERFACE = 3,
        TKIND_DISPATCH = 4,
        TKIND_COCLASS = 5,
        TKIND_ALIAS = 6,
        TKIND_UNION = 7,
        TKIND_MAX = 8,
    }

    /// <summary>
    /// varkind chooses the union member. For VAR_PERINSTANCE, oInst is the byte offset of the
    /// variable inside an instance; for VAR_CONST, lpvarValue points to the constant's value. The
    /// struct holds raw pointers, so it is read in place through a pointer, and the memory behind
    /// it belongs to whatever produced it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct VARDESC_unmanaged
    {
        public int memid;
        public Windows.Win32.Foundation.PWSTR lpstrSchema;
        public Windows.Win32.System.Com.VARDESC_unmanaged._Anonymous_e__Union_unmanaged Anonymous;
        public Windows.Win32.System.Com.ELEMDESC_unmanaged elemdescVar;
        public Windows.Win32.System.Com.VARFLAGS wVarFlags;
        public Windows.Win32.System.Com.VARKIND varkind;

        /// <summary>
        /// oInst and lpvarValue overlap at offset 0; reading the one varkind does not select
        /// reinterprets the other's bits.
        /// </summary>
        [global::System.Runtime.InteropServices.StructLayoutAttribute(
            global::System.Runtime.InteropServices.LayoutKind.Explicit
        )]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
            "Microsoft.Windows.CsWin32",
            "0.3.106+a37a0b4b70"
        )]
        public unsafe struct _Anonymous_e__Union_unmanaged
        {
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public uint oInst;

            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public Windows.Win32.System.Variant.VARIANT_unmanaged* lpvarValue;
        }
    }

    /// <summary>
    /// Each member is one bit, and combinations are tested with bitwise AND: 1 | 64 = 65 marks a
    /// variable read-only and hidden. Without FlagsAttribute, ToString on such a combination prints
    /// the number 65 rather than member names.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum VARFLAGS : ushort
    {
        VARFLAG_FREADONLY = 1,
        VARFLAG_FSOURCE = 2,
        VARFLAG_FBINDABLE = 4,
        VARFLAG_FREQUESTEDIT = 8,
        VARFLAG_FDISPLAYBIND = 16,
        VARFLAG_FDEFAULTBIND = 32,
        VARFLAG_FHIDDEN = 64,
        VARFLAG_FRESTRICTED = 128,
        VARFLAG_FDEFAULTCOLLELEM = 256,
        VARFLAG_FUIDEFAULT = 512,
        VARFLAG_FNONBROWSABLE = 1024,
        VARFLAG_FREPLACEABLE = 2048,
        VARFLAG_FIMMEDIATEBIND = 4096,
    }

    /// <summary>
    /// Selects which member of VARDESC_unmanaged's union is valid.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public enum VARKIND : int
    {
        VAR_PERINSTANCE = 0,
        VAR_STATIC = 1,
        VAR_CONST = 2,
        VAR_DISPATCH = 3,
    }
}

namespace Windows.Win32.System.Com.StructuredStorage
{
    /// <summary>
    /// pData points to cbSize bytes; the length is counted in bytes, not characters.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct BSTRBLOB
    {
        public uint cbSize;
        public byte* pData;
    }

    /// <summary>
    /// Every counted-array struct below follows the same rule: pElems points to cElems consecutive
    /// elements, so cElems 3 means pElems[0] through pElems[2], and when cElems is 0, pElems is not
    /// read. Here each element is a VARIANT_BOOL.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CABOOL
    {
        public uint cElems;
        public Windows.Win32.Foundation.VARIANT_BOOL* pElems;
    }

    /// <summary>
    /// Each element is a BSTR, a length-prefixed string pointer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CABSTR
    {
        public uint cElems;
        public Windows.Win32.Foundation.BSTR* pElems;
    }

    /// <summary>
    /// Each element is a BSTRBLOB carrying its own byte count.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CABSTRBLOB
    {
        public uint cElems;
        public Windows.Win32.System.Com.StructuredStorage.BSTRBLOB* pElems;
    }

    /// <summary>
    /// pElems points to cElems single-byte characters; the count, not a terminator, sets the
    /// length.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAC
    {
        public uint cElems;
        public global::Windows.Win32.Foundation.PSTR pElems;
    }

    /// <summary>
    /// Each element is a CLIPDATA holding a format identifier and its bytes.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CACLIPDATA
    {
        public uint cElems;
        public Windows.Win32.System.Com.StructuredStorage.CLIPDATA* pElems;
    }

    /// <summary>
    /// Each element is a 16-byte Guid.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CACLSID
    {
        public uint cElems;
        public global::System.Guid* pElems;
    }

    /// <summary>
    /// Each element is a CY currency value.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CACY
    {
        public uint cElems;
        public Windows.Win32.System.Com.CY* pElems;
    }

    /// <summary>
    /// Has the same layout as CADBL; only the PROPVARIANT vt tells a vector of dates from a vector
    /// of plain doubles.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CADATE
    {
        public uint cElems;
        public double* pElems;
    }

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CADBL
    {
        public uint cElems;
        public double* pElems;
    }

    /// <summary>
    /// Each element is a FILETIME split into low and high 32-bit halves.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAFILETIME
    {
        public uint cElems;
        public global::System.Runtime.InteropServices.ComTypes.FILETIME* pElems;
    }

    /// <summary>
    /// Each element is a 32-bit float.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAFLT
    {
        public uint cElems;
        public float* pElems;
    }

    /// <summary>
    /// Each element is a signed 64-bit integer; CAUH is the unsigned counterpart.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAH
    {
        public uint cElems;
        public long* pElems;
    }

    /// <summary>
    /// Each element is a signed 16-bit integer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAI
    {
        public uint cElems;
        public short* pElems;
    }

    /// <summary>
    /// Each element is a signed 32-bit integer; CASCODE has the identical layout and differs only
    /// in the vt that selects it.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAL
    {
        public uint cElems;
        public int* pElems;
    }

    /// <summary>
    /// Two levels of indirection: pElems points to an array of cElems pointers, each to its own
    /// null-terminated ANSI string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CALPSTR
    {
        public uint cElems;
        public global::Windows.Win32.Foundation.PSTR* pElems;
    }

    /// <summary>
    /// Like CALPSTR, but each pointer refers to a null-terminated UTF-16 string.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CALPWSTR
    {
        public uint cElems;
        public global::Windows.Win32.Foundation.PWSTR* pElems;
    }

    /// <summary>
    /// Each element is a complete property variant with its own vt, so one vector can mix value
    /// types.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAPROPVARIANT_unmanaged
    {
        public uint cElems;
        public Windows.Win32.System.Com.StructuredStorage.PROPVARIANT_unmanaged* pElems;
    }

    /// <summary>
    /// Each element is a 32-bit status code.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CASCODE
    {
        public uint cElems;
        public int* pElems;
    }

    /// <summary>
    /// Each element is one unsigned byte.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAUB
    {
        public uint cElems;
        public byte* pElems;
    }

    /// <summary>
    /// Each element is an unsigned 64-bit integer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAUH
    {
        public uint cElems;
        public ulong* pElems;
    }

    /// <summary>
    /// Each element is an unsigned 16-bit integer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAUI
    {
        public uint cElems;
        public ushort* pElems;
    }

    /// <summary>
    /// Each element is an unsigned 32-bit integer.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CAUL
    {
        public uint cElems;
        public uint* pElems;
    }

    /// <summary>
    /// ulClipFmt identifies the clipboard format, and pClipData points to the raw bytes, whose size
    /// is given by cbSize.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public unsafe struct CLIPDATA
    {
        public uint cbSize;
        public int ulClipFmt;
        public byte* pClipData;
    }

    /// <summary>
    /// A single-field wrapper; every value and its type tag live inside the union below.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
        "Microsoft.Windows.CsWin32",
        "0.3.106+a37a0b4b70"
    )]
    public struct PROPVARIANT
    {
        public Windows.Win32.System.Com.StructuredStorage.PROPVARIANT._Anonymous_e__Union Anonymous;

        /// <summary>
        /// The union overlays decVal on the whole tagged struct. DECIMAL begins with a reserved
        /// 16-bit field at the same place as vt, so a VT_DECIMAL value keeps its tag readable.
        /// </summary>
        [global::System.Runtime.InteropServices.StructLayoutAttribute(
            global::System.Runtime.InteropServices.LayoutKind.Explicit
        )]
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
            "Microsoft.Windows.CsWin32",
            "0.3.106+a37a0b4b70"
        )]
        public unsafe struct _Anonymous_e__Union
        {
            /// <summary>
            /// The usual view: a type tag, three reserved words, then the payload union.
            /// </summary>
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public global::Windows.Win32.System.Com.StructuredStorage.PROPVARIANT._Anonymous_e__Union._Anonymous_e__Struct_unmanaged Anonymous;

            /// <summary>
            /// Writing decVal overwrites vt, so vt is set after the decimal is stored.
            /// </summary>
            [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
            public global::Windows.Win32.Foundation.DECIMAL decVal;

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
                "Microsoft.Windows.CsWin32",
                "0.3.106+a37a0b4b70"
            )]
            public unsafe struct _Anonymous_e__Struct_unmanaged
            {
                /// <summary>
                /// The base type sits in the low bits, and the modifiers VT_VECTOR, VT_BYREF and
                /// VT_ARRAY steer reads to the counted-array, pointer or parray members.
                /// </summary>
                public Windows.Win32.System.Variant.VARENUM vt;
                public ushort wReserved1;
                public ushort wReserved2;
                public ushort wReserved3;
                public Windows.Win32.System.Com.StructuredStorage.PROPVARIANT._Anonymous_e__Union._Anonymous_e__Struct_unmanaged._Anonymous_e__Union_unmanaged Anonymous;

                /// <summary>
                /// Every member sits at offset 0, so the union is as large as its largest member.
                /// The counted arrays and BLOB (a uint plus a pointer) outgrow the 8-byte scalars
                /// on 64-bit. Reading a member other than the one vt names reinterprets bits: with
                /// VT_I4 and lVal 5, intVal also reads 5, but hVal includes four more bytes that
                /// may hold leftovers.
                /// </summary>
                [global::System.Runtime.InteropServices.StructLayoutAttribute(
                    global::System.Runtime.InteropServices.LayoutKind.Explicit
                )]
                [global::System.CodeDom.Compiler.GeneratedCodeAttribute(
                    "Microsoft.Windows.CsWin32",
                    "0.3.106+a37a0b4b70"
                )]
                public unsafe struct _Anonymous_e__Union_unmanaged
                {
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.CHAR cVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public byte bVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public short iVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public ushort uiVal;

                    /// <summary>
                    /// lVal and intVal share one 32-bit slot, serving VT_I4 and VT_INT
                    /// respectively; ulVal and uintVal do the same for the unsigned forms.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int lVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public uint ulVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int intVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public uint uintVal;
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public long hVal;
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public ulong uhVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public float fltVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public double dblVal;

                    /// <summary>
                    /// A VARIANT_BOOL stores true as -1 (all bits set) and false as 0. The member
                    /// below aliases the same storage.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.VARIANT_BOOL boolVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.VARIANT_BOOL __OBSOLETE__VARIANT_BOOL;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int scode;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.CY cyVal;

                    /// <summary>
                    /// Shares storage with dblVal; only vt VT_DATE marks the double as a date.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public double date;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public global::System.Runtime.InteropServices.ComTypes.FILETIME filetime;

                    /// <summary>
                    /// The pointer members from here on refer to memory outside the struct. Copying
                    /// a PROPVARIANT copies only the pointer, so two copies share one target, and
                    /// freeing through one leaves the other dangling.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public global::System.Guid* puuid;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CLIPDATA* pclipdata;

                    /// <summary>
                    /// A BSTR points past a length prefix to UTF-16 text.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.BSTR bstrVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.BSTRBLOB bstrblobVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.BLOB blob;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.PSTR pszVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.PWSTR pwszVal;

                    /// <summary>
                    /// A raw interface pointer with no wrapper; assigning it performs no AddRef, so
                    /// reference counting stays with the caller.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.IUnknown* punkVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.IDispatch_unmanaged* pdispVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.IStream_unmanaged* pStream;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.IStorage_unmanaged* pStorage;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.VERSIONEDSTREAM_unmanaged* pVersionedStream;

                    /// <summary>
                    /// Used when vt carries VT_ARRAY; the pointer refers to a safe array
                    /// descriptor.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.SAFEARRAY* parray;

                    /// <summary>
                    /// The counted-array members are chosen by VT_VECTOR combined with a base type;
                    /// for example, VT_VECTOR | VT_I4 reads cal.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAC cac;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAUB caub;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAI cai;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAUI caui;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAL cal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAUL caul;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAH cah;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAUH cauh;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAFLT caflt;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CADBL cadbl;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CABOOL cabool;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CASCODE cascode;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CACY cacy;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CADATE cadate;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAFILETIME cafiletime;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CACLSID cauuid;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CACLIPDATA caclipdata;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CABSTR cabstr;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CABSTRBLOB cabstrblob;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CALPSTR calpstr;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CALPWSTR calpwstr;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.CAPROPVARIANT_unmanaged capropvar;

                    /// <summary>
                    /// The members from here on serve VT_BYREF: each points to a value stored
                    /// elsewhere, so VT_BYREF | VT_I4 reads through plVal.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public global::Windows.Win32.Foundation.PSTR pcVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public byte* pbVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public short* piVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public ushort* puiVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int* plVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public uint* pulVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int* pintVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public uint* puintVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public float* pfltVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public double* pdblVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.VARIANT_BOOL* pboolVal;

                    /// <summary>
                    /// Unlike decVal, which stores the decimal inline and overwrites vt, this keeps
                    /// only a pointer to a decimal held elsewhere.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.DECIMAL* pdecVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public int* pscode;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.CY* pcyVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public double* pdate;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.Foundation.BSTR* pbstrVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.IUnknown** ppunkVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.IDispatch_unmanaged** ppdispVal;

                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.SAFEARRAY** pparray;

                    /// <summary>
                    /// Serves VT_BYREF | VT_VARIANT; the target is another property variant with
                    /// its own vt, which is read before its payload.
                    /// </summary>
                    [global::System.Runtime.InteropServices.FieldOffsetAttribute(0)]
                    public Windows.Win32.System.Com.StructuredStorage.PROPVARIANT_unmanaged* pvarVal;
                }
            }
        }
    }
}
