/*
 * Win32 interop helpers: file handles, foreground-window locking, window rectangle and position,
 * and Authenticode checks. VerifyAuthenticodeSignature marshals a WINTRUST_FILE_INFO into
 * unmanaged memory and points a WINTRUST_DATA at it. It calls WinVerifyTrust to verify and then
 * again to close the verification state. It optionally matches the signer's certificate subject,
 * and frees the unmanaged memory in a finally block.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography.X509Certificates;

namespace EvteTo.ViewClient.Utilities;

public static class PInvoke
{
    /// <summary>
    /// Modes passed to LockSetForegroundWindow.
    /// </summary>
    public static uint LSFW_LOCK = 0x1;
    public static uint LSFW_UNLOCK = 0x2;

    /// <summary>
    /// The handle comes back as a SafeFileHandle, so callers release it by disposing it.
    /// </summary>
    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true, BestFitMapping = false)]
    public static extern SafeFileHandle CreateFile(
      string lpFileName,
      uint dwDesiredAccess,
      uint dwShareMode,
      IntPtr securityAttrs,
      uint dwCreationDisposition,
      int dwFlagsAndAttributes,
      IntPtr hTemplateFile);

    [DllImport("user32.dll")]
    public static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll")]
    public static extern bool LockSetForegroundWindow(uint mode);

    [DllImport("User32", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    private static extern bool GetWindowRect(IntPtr hWnd, out InternalRECT lpRect);

    [DllImport("User32", ExactSpelling = true, SetLastError = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPos_uFlags uFlags);

    [DllImport("User32", ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    public static extern bool IsWindow(IntPtr hWnd);

    /// <summary>
    /// Converts the native left/top/right/bottom edges into a WPF position and size. Example: left
    /// 100, top 50, right 400, bottom 250 gives Rect(100, 50, 300, 200). A failed call returns
    /// Rect.Empty.
    /// </summary>
    public static System.Windows.Rect GetWindowRect(IntPtr hWnd)
    {
        // get the hWnd rectangle
        InternalRECT windowRect;
        if (GetWindowRect(hWnd, out windowRect))
        {
            return new System.Windows.Rect(windowRect.left, windowRect.top, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top);
        }

        return System.Windows.Rect.Empty;
    }

    private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

    [DllImport("wintrust.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
    [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
    private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WINTRUST_DATA pWVTData);

    /// <summary>
    /// WinVerifyTrust options: no UI, no revocation checking, a file as the subject, and the verify
    /// and close state actions.
    /// </summary>
    private const uint WTD_UI_NONE = 2;
    private const uint WTD_REVOKE_NONE = 0;
    private const uint WTD_CHOICE_FILE = 1;
    private const uint WTD_STATEACTION_VERIFY = 1;
    private const uint WTD_STATEACTION_CLOSE = 2;

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WINTRUST_FILE_INFO
    {
        public uint cbStruct;
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pcwszFilePath;
        public IntPtr hFile;
        public IntPtr pgKnownSubject;
    }

    /// <summary>
    /// Field order and types must match the native WINTRUST_DATA, because the struct is passed by
    /// reference and cbStruct carries its marshaled size.
    /// </summary>
    private struct WINTRUST_DATA
    {
        public uint cbStruct;
        public IntPtr pPolicyCallbackData;
        public IntPtr pSIPClientData;
        public uint dwUIChoice;
        public uint fdwRevocationChecks;
        public uint dwUnionChoice;
        public IntPtr pFile;
        public uint dwStateAction;
        public IntPtr hWVTStateData;
        public IntPtr pwszURLReference;
        public uint dwProvFlags;
        public uint dwUIContext;
        public IntPtr pSignatureSettings;
    }

    /// <summary>
    /// True only if WinVerifyTrust reports 0 for the file. When expectedPublisher is non-empty, the
    /// signer certificate subject must also contain it.
    /// </summary>
    public static bool VerifyAuthenticodeSignature(string filePath, string expectedPublisher)
    {
        var fileInfo = new WINTRUST_FILE_INFO
        {
            cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_FILE_INFO)),
            pcwszFilePath = filePath,
            hFile = IntPtr.Zero,
            pgKnownSubject = IntPtr.Zero
        };

        // The file info is copied into unmanaged memory because WINTRUST_DATA holds only a pointer
        // to it.
        IntPtr ptrFileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(fileInfo));
        try
        {
            Marshal.StructureToPtr(fileInfo, ptrFileInfo, false);

            var trustData = new WINTRUST_DATA
            {
                cbStruct = (uint)Marshal.SizeOf(typeof(WINTRUST_DATA)),
                pPolicyCallbackData = IntPtr.Zero,
                pSIPClientData = IntPtr.Zero,
                dwUIChoice = WTD_UI_NONE,
                fdwRevocationChecks = WTD_REVOKE_NONE,
                dwUnionChoice = WTD_CHOICE_FILE,
                pFile = ptrFileInfo,
                dwStateAction = WTD_STATEACTION_VERIFY,
                hWVTStateData = IntPtr.Zero,
                pwszURLReference = IntPtr.Zero,
                dwProvFlags = 0,
                dwUIContext = 0,
                pSignatureSettings = IntPtr.Zero
            };

            var actionID = WINTRUST_ACTION_GENERIC_VERIFY_V2;
            var result = WinVerifyTrust(IntPtr.Zero, actionID, ref trustData);

            // The second call with the close action releases the state that the verify call left
            // in hWVTStateData; it runs before the result is checked, so success and failure both
            // close it.
            trustData.dwStateAction = WTD_STATEACTION_CLOSE;
            WinVerifyTrust(IntPtr.Zero, actionID, ref trustData);

            if (result != 0)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(expectedPublisher))
            {
                return VerifyPublisher(filePath, expectedPublisher);
            }

            return true;
        }
        finally
        {
            // DestroyStructure frees the marshaled file-path string inside the block before the
            // block itself is freed.
            Marshal.DestroyStructure(ptrFileInfo, typeof(WINTRUST_FILE_INFO));
            Marshal.FreeHGlobal(ptrFileInfo);
        }
    }

    private static bool VerifyPublisher(string filePath, string expectedPublisher)
    {
        try
        {
            var cert = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
            // Case-insensitive substring test on the whole Subject, so the expected text may match
            // any part of it. A file without an embedded signer certificate throws here and
            // returns false.
            return cert.Subject.IndexOf(expectedPublisher, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        catch
        {
            return false;
        }
    }
}
