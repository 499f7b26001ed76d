/*
 * Binds native functions for a certificate-error object held behind an IntPtr handle, using the
 * same Clone, Free and getter pattern as the auth-info bindings, and each call forwards the handle
 * unchanged with no zero check.
 */
namespace Horizon.Client.SDK.NativeApi;
using Horizon.Client.SDK.NativeApi.Marshalling;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

internal static partial class HzCertificateError
{
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_Clone")]
    internal static extern IntPtr Clone(IntPtr certError);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_Free")]
    internal static extern void Free(IntPtr certError);

    /// <summary>
    /// The enum's underlying integer type sets how many bytes are read, so it must match the width
    /// of the native return.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_GetErrorCode")]
    internal static extern HzCertificateErrorCode GetErrorCode(IntPtr certError);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_GetCertificates")]
    internal static extern nint GetCertificates(IntPtr certError);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_GetErrorMessage", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetErrorMessage(IntPtr certError);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_GetUrl", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetUrl(IntPtr certError);

    /// <summary>
    /// Returns another raw handle taken from the error; nothing in these declarations relates its
    /// lifetime to that of certError.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzCertificateError_GetConnection")]
    internal static extern IntPtr GetConnection(IntPtr certError);
}
