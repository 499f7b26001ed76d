namespace Horizon.Client.SDK.NativeApi;

using System;
using System.Collections.Generic;
using System.Linq;
using SysCom = System.Runtime.InteropServices;

internal static partial class HzFido2Message
{
    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_Clone", ExactSpelling = true)]
    internal static extern nint Clone(nint message);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_Free", ExactSpelling = true)]
    internal static extern void Free(nint message);

    [SysCom.DllImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_GetCredentials", ExactSpelling = true)]
    internal static extern nint GetCredentialsHandle(nint message);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_GetRpIdentifier", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetRpIdentifier(nint message);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_GetUserName", StringMarshalling = SysCom.StringMarshalling.Utf8)]
    [return: SysCom.Marshalling.MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
    internal static partial string GetUserName(nint message);

    [SysCom.LibraryImport("clientSdkCPrimitive", EntryPoint = "HzFido2Message_GetLastPinWrong")]
    [return: SysCom.MarshalAs(SysCom.UnmanagedType.I1)]
    internal static partial bool GetLastPinWrong(nint message);

    internal static IEnumerable<string> GetCredentials(nint message)
    {
        var ptr = GetCredentialsHandle(message);
        if (ptr == IntPtr.Zero)
        {
            return [];
        }
        using var collection = new HorizonStringList(ptr);
        return collection.ToList();
    }
}
