/*
 * P/Invoke bindings to the clientSdkCPrimitive native library for working with a remote session
 * through an opaque pointer. Each method is a thin extern call that does no managed-side checks,
 * so every argument must be a pointer the library handed out. Disconnect, Logoff, Reset, Restart
 * and SetActivated each have a second overload, bound to the same entry point, that takes a
 * HorizonSessionHandle instead of a raw pointer. The string getters use source-generated
 * LibraryImport with ReturnConstStringMarshaller, so their text is copied into managed strings and
 * the native buffer is not freed.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi
{
    internal static partial class HzSession
    {
        /// <summary>
        /// Clone, Free and FreeList manage the lifetimes of native sessions; the native library
        /// decides how a cloned pointer relates to the original.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Clone")]
        internal static extern IntPtr Clone(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Free")]
        internal static extern void Free(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_FreeList")]
        internal static extern void FreeList(IntPtr sessions);

        /// <summary>
        /// The delegate is handed to native code, and P/Invoke keeps it alive only for this call,
        /// so the caller must hold a reference to it for as long as the library may raise events.
        /// userData is passed through unchanged, and the returned pointer is the library's handle
        /// for the registration.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_AddEventHandler")]
        internal static extern IntPtr AddEventHandler(IntPtr session, HorizonEventDelegate callback, IntPtr userData);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetProtocol")]
        internal static extern HorizonProtocol GetProtocol(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetLogoffAfterDisconnectMins")]
        internal static extern int GetLogoffAfterDisconnectMins(IntPtr session);

        /// <summary>
        /// Return values marked U1 are read as a single byte, matching a one-byte native bool
        /// rather than the four-byte BOOL assumed by default.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsForeverSession")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsForeverSession(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsMultiLaunchMode")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsMultiLaunchMode(IntPtr session);

        /// <summary>
        /// Opens the session against a context pointer at the requested width and height; the
        /// result is the library's success flag.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Connect")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Connect(IntPtr session, IntPtr context, int width, int height);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Disconnect")]
        internal static extern void Disconnect(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Disconnect")]
        internal static extern void Disconnect(HorizonSessionHandle session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_CanReset")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool CanReset(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_CanRestart")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool CanRestart(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsDesktop")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsDesktop(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsApplication")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsApplication(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsCollaboration")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsCollaboration(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_SetActivated")]
        internal static extern void SetActivated(IntPtr session, bool activated);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_IsActivated")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool IsActivated(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_InPrelaunchMode")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool InPrelaunchMode(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Logoff")]
        internal static extern void Logoff(nint session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Logoff")]
        internal static extern void Logoff(HorizonSessionHandle session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Reset")]
        internal static extern void Reset(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Reset")]
        internal static extern void Reset(HorizonSessionHandle session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Restart")]
        internal static extern void Restart(IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_Restart")]
        internal static extern void Restart(HorizonSessionHandle session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_SetActivated")]
        internal static extern void SetActivated(HorizonSessionHandle session, bool activated);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_CreateRemoteContext")]
        internal static extern IntPtr CreateRemoteContext(IntPtr session);

        /// <summary>
        /// The native result is read directly as the integer value of
        /// HorizonSessionDisconnectReason.Code.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetDisconnectedReason")]
        internal static extern HorizonSessionDisconnectReason.Code GetDisconnectedReason(IntPtr session);

        /// <summary>
        /// A null native pointer becomes a null string, even though the return type is not
        /// nullable.
        /// </summary>
        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetName", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetName(nint session);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetId", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetId(nint session);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzSession_GetOriginId", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetOriginId(nint session);
    }
}
