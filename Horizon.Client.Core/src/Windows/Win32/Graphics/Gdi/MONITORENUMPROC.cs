using System.CodeDom.Compiler;
using System.Runtime.InteropServices;
using Windows.Win32.Foundation;

namespace Windows.Win32.Graphics.Gdi;

// https://docs.microsoft.com/en-us/windows/win32/api/winuser/nc-winuser-monitorenumproc
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.106+a37a0b4b70"), UnmanagedFunctionPointer(CallingConvention.Winapi)]
public unsafe delegate BOOL MONITORENUMPROC(HMONITOR param0, HDC param1, RECT* param2, LPARAM param3);
