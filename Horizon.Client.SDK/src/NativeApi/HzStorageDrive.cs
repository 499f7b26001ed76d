/*
 * P/Invoke bindings for storage drives exposed by the clientSdkCPrimitive library, each taking an
 * opaque drive pointer. The class is public, but all its members are internal, so only this
 * assembly can call them. Event registration is made on a context pointer rather than on a drive,
 * and drive pointers are managed with Clone, Free and FreeList.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi
{
    public static partial class HzStorageDrive
    {
        /// <summary>
        /// The caller must keep the callback delegate referenced while native code may invoke it,
        /// since P/Invoke keeps it alive only during this call.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_AddEventHandler")]
        internal static extern IntPtr AddEventHandler(IntPtr context, HorizonEventDelegate callback, IntPtr userData);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_Clone")]
        internal static extern IntPtr Clone(IntPtr drive);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_Free")]
        internal static extern void Free(IntPtr drive);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_FreeList")]
        internal static extern void FreeList(IntPtr list);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_GetState")]
        internal static extern HorizonStorageDriveState GetState(IntPtr drive);

        /// <summary>
        /// Connect and Disconnect report success as a one-byte bool.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_Connect")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Connect(IntPtr drive);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_Disconnect")]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool Disconnect(IntPtr drive);

        /// <summary>
        /// The name and description are copied from UTF-8 without freeing the native buffer, and a
        /// null pointer gives null.
        /// </summary>
        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_GetName", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetName(nint drive);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzStorageDrive_GetDescription", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetDescription(nint drive);
    }
}
