/*
 * P/Invoke bindings for USB devices managed by the clientSdkCPrimitive library, each taking an
 * opaque device pointer. Event registration uses a context pointer, device pointers are managed
 * with Clone, Free and FreeList, and ConnectTo takes a second pointer for the target session. The
 * numeric getters use LibraryImport with plain integer types, so no marshalling code is generated
 * for them.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi
{
    internal static partial class HzUsbDevice
    {
        /// <summary>
        /// The caller must keep the callback delegate referenced while native code may invoke it,
        /// since P/Invoke keeps it alive only during this call.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_AddEventHandler")]
        internal static extern IntPtr AddEventHandler(IntPtr context, HorizonEventDelegate callback, IntPtr userData);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_Clone")]
        internal static extern IntPtr Clone(IntPtr usb);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_Free")]
        internal static extern void Free(IntPtr usb);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_FreeList")]
        internal static extern void FreeList(IntPtr list);

        /// <summary>
        /// The identifier comes back as a 64-bit unsigned value, while the vendor and product IDs
        /// come back as 32-bit signed integers.
        /// </summary>
        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_GetId")]
        internal static partial ulong GetId(IntPtr usb);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_GetVid")]
        internal static partial int GetVid(IntPtr usb);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_GetPid")]
        internal static partial int GetPid(IntPtr usb);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_GetState")]
        internal static extern HorizonUsbDeviceState GetState(IntPtr usb);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_Connect")]
        internal static extern bool Connect(IntPtr usb);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_ConnectTo")]
        internal static extern bool ConnectTo(IntPtr usb, IntPtr session);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_Disconnect")]
        internal static extern bool Disconnect(IntPtr usb);

        /// <summary>
        /// The name is copied from UTF-8 without freeing the native buffer, and a null pointer
        /// gives null.
        /// </summary>
        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzUsbDevice_GetName", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetName(nint usb);
    }
}
