/*
 * Declares the managed entry points into the native clientSdkCPrimitive library for an
 * authentication-info object that exists only on the native side and is reached through an IntPtr
 * handle. Every method passes that handle to native code unchanged, with no zero or null check, so
 * callers must keep it live for every call they make. Free is the only release function declared
 * here. Scalar queries use classic DllImport. String queries use source-generated LibraryImport
 * with UTF-8 and a custom return marshaller, which is why the class and those methods are partial.
 * No managed state is kept between calls.
 */
namespace Horizon.Client.SDK.NativeApi;
using Horizon.Client.SDK.NativeApi.Marshalling;
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

internal static partial class HzAuthInfo
{
    /// <summary>
    /// Returns a new handle produced by native code; nothing in these declarations ties its
    /// lifetime to the input handle.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Clone")]
    internal static extern IntPtr Clone(IntPtr authInfo);

    /// <summary>
    /// Once this runs, the handle must not reach any other method here, because none of them can
    /// tell a released pointer from a live one.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Free")]
    internal static extern void Free(IntPtr authInfo);

    /// <summary>
    /// The enum return is read as the enum's underlying integer type, so that type's size must
    /// match what the native function returns.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetAuthType")]
    internal static extern HorizonAuthType GetAuthType(IntPtr authInfo);

    /// <summary>
    /// Yields a raw native pointer rather than a managed collection; decoding it is left to the
    /// caller, and this declaration does not say who frees it.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetDomains")]
    internal static extern nint GetDomains(IntPtr authInfo);

    /// <summary>
    /// LibraryImport generates the marshalling code at build time, and the return attribute sends
    /// the native char pointer through ReturnConstStringMarshaller instead of the default UTF-8
    /// return marshaller, so handling of that memory follows that type.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetAuthUrl", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetAuthUrl(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetUsername", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetUsername(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetNewPin", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetNewPin(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetDomain", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetDomain(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Get2FAAuthType")]
    internal static extern HorizonPasscodeAuthType Get2FAAuthType(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetErrorMessage", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetErrorMessage(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetDisclaimer", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetDisclaimer(IntPtr authInfo);

    /// <summary>
    /// A DllImport bool return would otherwise be read as a four-byte Win32 BOOL; U1 reads a single
    /// byte, matching a one-byte native bool, so stray upper bytes cannot turn false into true.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_IsSmartCardUsernameHintEnabled")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsSmartCardUsernameHintEnabled(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Get2FALabel", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string Get2FALabel(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Get2FAUsernameLabel", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string Get2FAUsernameLabel(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_Get2FAPasscodeLabel", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string Get2FAPasscodeLabel(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_IsPinBlocked")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsPinBlocked(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_IsReauth")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsReauth(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_HasPartnerAppCredential")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool HasPartnerAppCredential(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_IsHideDomainList")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsHideDomainList(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_IsUserReadOnly")]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool IsUserReadOnly(IntPtr authInfo);

    /// <summary>
    /// I4 fixes the return as a signed 32-bit integer, the same width as C# int on every platform.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetCredentialCacheTimeout")]
    [return: MarshalAs(UnmanagedType.I4)]
    internal static extern int GetCredentialCacheTimeout(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetBiometricsCredentialCacheTimeout")]
    [return: MarshalAs(UnmanagedType.I4)]
    internal static extern int GetBiometricsCredentialCacheTimeout(IntPtr authInfo);

    /// <summary>
    /// Like GetDomains, this returns an undecoded native pointer that callers must interpret
    /// themselves.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetSmartCardCerts")]
    internal static extern nint GetSmartCardCerts(IntPtr authInfo);

    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetSelectedSmartCardCert")]
    internal static extern nint GetSelectedSmartCardCert(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetAnonymousDefaultAccount", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetAnonymousDefaultAccount(IntPtr authInfo);

    /// <summary>
    /// Declared as IntPtr rather than nint, but in current C# both name the same native-sized
    /// integer type, so callers handle the result the same way.
    /// </summary>
    [DllImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetAnonymousAccounts")]
    internal static extern IntPtr GetAnonymousAccounts(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetCodeChallenge", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetCodeChallenge(IntPtr authInfo);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzAuthInfo_GetCodeChallengeMethod", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    internal static partial string GetCodeChallengeMethod(IntPtr authInfo);
}
