/*
 * Reads a native string object into managed text and then releases the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.SDK.NativeApi
{
    internal static class HzString
    {
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzString_Get")]
        private static extern IntPtr HzString_Get(nint hzString);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzString_Free")]
        internal static extern nint Free(nint hzString);

        /// <summary>
        /// Takes ownership of hzString: the text is copied out first and the native object is freed
        /// afterwards, so the pointer must not be used after this call.
        /// </summary>
        internal static string Get(nint hzString)
        {
            var ret = HorizonString.UTF8(HzString_Get(hzString));
            HzString.Free(hzString);
            return ret;
        }
    }
}
