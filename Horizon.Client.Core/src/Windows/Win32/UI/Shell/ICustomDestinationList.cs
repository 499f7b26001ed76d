using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Windows.Win32.Foundation;
using Windows.Win32.UI.Shell.Common;

namespace Windows.Win32.UI.Shell;

// https://learn.microsoft.com/en-us/windows/win32/api/shobjidl_core/nn-shobjidl_core-icustomdestinationlist
[ComImport, SupportedOSPlatform("windows6.1"), Guid("6332DEBF-87B5-4670-90C0-5E57B408A49E"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70")]
public interface ICustomDestinationList {
    void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);

    /// <summary>
    /// Starts a new list; ppv receives the destinations the user removed since the last commit.
    /// </summary>
    void BeginList(out uint pcMinSlots, in Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);

    /// <summary>
    /// PreserveSig: a category the shell refuses comes back as a failing HRESULT, not an exception.
    /// </summary>
    [MethodImpl(MethodImplOptions.PreserveSig)]
    HRESULT AppendCategory([MarshalAs(UnmanagedType.LPWStr)] string pszCategory, IObjectArray poa);

    void AppendKnownCategory(int category);

    void AddUserTasks(IObjectArray poa);

    void CommitList();
}
