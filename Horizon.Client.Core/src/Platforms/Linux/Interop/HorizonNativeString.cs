using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Linux.Interop
{
    /// <summary>
    /// A NUL-terminated UTF-8 copy of a string in native memory, passed to native calls as a
    /// gchar pointer. Disposing it frees the copy.
    /// </summary>
    public sealed class HorizonNativeString : SafeHandle
    {
        public HorizonNativeString(string value) : base(IntPtr.Zero, true)
        {
            SetHandle(Marshal.StringToCoTaskMemUTF8(value));
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            Marshal.FreeCoTaskMem(handle);
            return true;
        }
    }
}
