/*
 * Stateless custom marshaller that turns a returned pointer into a managed string, giving null for
 * a null pointer and otherwise decoding null-terminated UTF-8. Unlike ReturnConstStringMarshaller,
 * it defines Free, which source-generated code calls with the pointer after the conversion.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi.Marshalling
{
    [CustomMarshaller(typeof(string), MarshalMode.Default, typeof(ReturnStringMarshaller))]
    internal static class ReturnStringMarshaller
    {
        public static string? ConvertToManaged(IntPtr unmanaged)
        {
            if (unmanaged == IntPtr.Zero)
                return null;
            return Marshal.PtrToStringUTF8(unmanaged);
        }

        public static void Free(IntPtr unmanaged)
        {

        }
    }
}
