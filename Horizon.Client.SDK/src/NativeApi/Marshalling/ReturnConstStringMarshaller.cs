/*
 * Stateless custom marshaller for string return values: a null pointer gives null, and any other
 * pointer is decoded as null-terminated UTF-8. It defines no Free method, so generated code never
 * releases the pointer and the native library keeps ownership of it.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi.Marshalling
{
    [CustomMarshaller(typeof(string), MarshalMode.Default, typeof(ReturnConstStringMarshaller))]
    internal static class ReturnConstStringMarshaller
    {
        public static string? ConvertToManaged(IntPtr unmanaged)
        {
            if (unmanaged == IntPtr.Zero)
                return null;
            return Marshal.PtrToStringUTF8(unmanaged);
        }
    }
}
