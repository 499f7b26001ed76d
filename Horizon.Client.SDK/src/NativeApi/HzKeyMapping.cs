/*
 * Declares the native keyboard-mapping entry points of the clientSdkCPrimitive library as static
 * P/Invoke methods. Every one uses LibraryImport, so its marshalling code is generated at compile
 * time. Raw pointers and integer scancodes go straight through to native code. The calls that
 * return strings convert the native result with ReturnConstStringMarshaller.
 */
namespace Horizon.Client.SDK.NativeApi;

using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;
using Marshalling;

public static partial class HzKeyMapping
{
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_Validate", StringMarshalling = StringMarshalling.Utf8)]
    public static partial IntPtr Validate(IntPtr mapping);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_GetDefault", StringMarshalling = StringMarshalling.Utf8)]
    public static partial int GetDefault(IntPtr mapping, IntPtr count);

    /// <summary>
    /// Only an int goes in and an unsigned 16-bit value comes out, both blittable, so no string
    /// marshalling option is needed here.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_ScancodeToCharacter")]
    public static partial UInt16 ScancodeToCharacter(int scancode);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_GetLanguageSpecificKeyMappings", StringMarshalling = StringMarshalling.Utf8)]
    public static partial int GetLanguageSpecificKeyMappings(IntPtr mapping, IntPtr count);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_EnsureProfileExists", StringMarshalling = StringMarshalling.Utf8)]
    public static partial void EnsureProfileExists();

    /// <summary>
    /// isHost is an int rather than a bool, so it crosses as a plain 32-bit integer with no bool
    /// conversion.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_ScancodeToString", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    public static partial string ScancodeToString(int scancode, int isHost);

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_GetCurrentKeyboardDisplayName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    public static partial string GetCurrentKeyboardDisplayName();

    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_GetCurrentLanguageKeyboardId", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalUsing(typeof(ReturnConstStringMarshaller))]
    public static partial string GetCurrentLanguageKeyboardId();

    /// <summary>
    /// The selector is encoded as UTF-8 on the way in. The native result is read as a single byte,
    /// where any nonzero value becomes true. Unlike the other members, this method is internal.
    /// </summary>
    [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzKeyMapping_IsValidObjcMethodName", StringMarshalling = StringMarshalling.Utf8)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static partial bool IsValidObjcMethodName(string selector);

}
