/*
 * P/Invoke bindings for a native list of strings, with calls to create it, append values, read it
 * back by index or through a per-item callback, and free it. Reads go through
 * ReturnConstStringMarshaller, so the returned text is copied out and the native buffer stays with
 * the list.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.Marshalling;

namespace Horizon.Client.SDK.NativeApi
{
    internal static partial class HzStringList
    {
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStringList_Create")]
        internal static extern IntPtr Create();

        /// <summary>
        /// The value is marshalled as a null-terminated narrow string for the duration of the call.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStringList_Append")]
        internal static extern void Append(IntPtr list, [MarshalAs(UnmanagedType.LPStr)] string value);

        /// <summary>
        /// Calls func for each item and passes userData through; the marshaller keeps the delegate
        /// alive only until this call returns.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStringList_Foreach")]
        internal static extern void Foreach(IntPtr list, HzList.ProcessDataFunc func, IntPtr userData);

        /// <summary>
        /// Length and GetString together allow the items to be read by index.
        /// </summary>
        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStringList_Length")]
        internal static extern int Length(IntPtr list);

        [DllImport("clientSdkCPrimitive", EntryPoint = "HzStringList_Free")]
        internal static extern nint Free(IntPtr list);

        [LibraryImport("clientSdkCPrimitive", EntryPoint = "HzStringList_GetString", StringMarshalling = StringMarshalling.Utf8)]
        [return: MarshalUsing(typeof(Marshalling.ReturnConstStringMarshaller))]
        internal static partial string GetString(nint list, int index);
    }
}
