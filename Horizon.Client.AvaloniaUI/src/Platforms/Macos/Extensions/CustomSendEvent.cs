/*
 * Swaps NSApplication's sendEvent: implementation, through the Objective-C runtime, for a managed
 * one that first offers each event to a callback attached to the event's window. Events that no
 * callback consumes are chained to the previous implementation. Windows register a callback with
 * AddCustomSendEvent, which stores a GCHandle pointer as an associated object, and unregister with
 * RemoveCustomSendEvent, which frees that handle. The window manager supplies a fallback window
 * for events that have none, so it must be set for those events to be intercepted.
 */
using AppKit;

using Horizon.Client.UI;

using ObjCRuntime;

using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Macos.Extensions;

public static class CustomSendEvent
{
    private const string LibObjcName = "libobjc.dylib";

    private static class Native
    {
        [DllImport(LibObjcName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern nint objc_getClass(string className);

        [DllImport(LibObjcName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern nint class_getMethodImplementation(nint cls, nint sel);

        [DllImport(LibObjcName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern nint class_replaceMethod(nint cls, nint sel, nint method, string types);

        [DllImport(LibObjcName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void objc_setAssociatedObject(nint obj, nint key, nint value, nint policy);

        [DllImport(LibObjcName, CallingConvention = CallingConvention.Cdecl)]
        internal static extern nint objc_getAssociatedObject(nint obj, nint key);
    }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void SendEventDelegate(nint self, nint cmd, nint nsEvent);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate bool CustomSendEventDelegate(nint nsEvent);

    /// <summary>
    /// Key under which a window's callback handle is stored as an associated object; only its
    /// pointer identity matters.
    /// </summary>
    private static readonly IntPtr SendEventKey = new IntPtr(1);
    /// <summary>
    /// The sendEvent: implementation in place before the swap; events left unhandled are passed to
    /// it.
    /// </summary>
    private static SendEventDelegate? originalSendEvent;
    /// <summary>
    /// Held in a static field so the delegate behind the native function pointer is not collected
    /// while NSApplication still calls it.
    /// </summary>
    private static SendEventDelegate? sendEventHandler;
    private static IWindowManager? windowManager;

    public static void Initialize()
    {
        IntPtr selectorHandle = Selector.GetHandle("sendEvent:");
        IntPtr nsAppClass = Native.objc_getClass("NSApplication");

        // Read before class_replaceMethod so the previous implementation stays reachable.
        IntPtr originalMethodPtr = Native.class_getMethodImplementation(nsAppClass, selectorHandle);
        if (originalMethodPtr != IntPtr.Zero)
        {
            originalSendEvent = Marshal.GetDelegateForFunctionPointer<SendEventDelegate>(originalMethodPtr);
        }

        sendEventHandler = SendEvent;
        IntPtr newMethodPtr = Marshal.GetFunctionPointerForDelegate(sendEventHandler);
        // The type encoding describes a void method taking self, the selector and one object
        // argument, matching SendEventDelegate.
        Native.class_replaceMethod(nsAppClass, selectorHandle, newMethodPtr, "v@:@");
    }

    private static void SendEvent(IntPtr self, IntPtr cmd, IntPtr nsEvent)
    {
        // A window callback that returns true consumes the event. Otherwise, or if lookup or the
        // callback throws, the original implementation dispatches it as usual.
        bool handled = false;
        try
        {
            handled = TryInvokeWindowHandler(nsEvent);
        }
        catch (Exception)
        {
        }

        if (!handled)
        {
            // If no original implementation was captured, unhandled events go no further.
            originalSendEvent?.Invoke(self, cmd, nsEvent);
        }
    }

    private static bool TryInvokeWindowHandler(IntPtr nsEvent)
    {
        try
        {
            var nsEventObj = Runtime.GetNSObject<NSEvent>(nsEvent);
            var window = nsEventObj?.Window;

            // An event with no window, or a window without a handle, is routed to the manager's
            // active remote window. With no manager set, such events are not intercepted.
            var windowHandle = window?.Handle ?? IntPtr.Zero;
            if (windowHandle == IntPtr.Zero)
            {
                windowHandle = windowManager?.ActiveRemoteWindowHandle() ?? IntPtr.Zero;
            }

            if (windowHandle == IntPtr.Zero)
            {
                return false;
            }

            // The value is the GCHandle pointer written by AddCustomSendEvent; zero means the
            // window never registered or has been removed.
            var funcPtr = Native.objc_getAssociatedObject(windowHandle, SendEventKey);
            if (funcPtr == IntPtr.Zero)
            {
                return false;
            }

            return InvokeHandlerFromPointer(funcPtr, nsEvent);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static bool InvokeHandlerFromPointer(IntPtr funcPtr, IntPtr nsEvent)
    {
        try
        {
            var gcHandle = GCHandle.FromIntPtr(funcPtr);
            // The type test rejects a handle whose target is not a CustomSendEventDelegate.
            if (gcHandle.Target is CustomSendEventDelegate callback)
            {
                return callback(nsEvent);
            }

            return false;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public static void AddCustomSendEvent(nint obj, CustomSendEventDelegate sendEventDelegate)
    {
        // The GCHandle keeps the delegate alive while only native code refers to it, until
        // RemoveCustomSendEvent frees it, so each Add needs a matching Remove.
        var gcHandle = GCHandle.Alloc(sendEventDelegate);
        // A policy of zero stores the raw pointer without a retain, since the value is a GCHandle
        // and not an Objective-C object.
        Native.objc_setAssociatedObject(obj, SendEventKey, GCHandle.ToIntPtr(gcHandle), IntPtr.Zero);
    }

    public static void SetWindowManager(IWindowManager? wm) => windowManager = wm;

    public static void RemoveCustomSendEvent(nint obj)
    {
        var ptr = Native.objc_getAssociatedObject(obj, SendEventKey);
        // The association is cleared before the handle is freed, so a later lookup finds zero
        // instead of a freed handle.
        Native.objc_setAssociatedObject(obj, SendEventKey, IntPtr.Zero, IntPtr.Zero);
        if (ptr != IntPtr.Zero)
        {
            GCHandle.FromIntPtr(ptr).Free();
        }
    }
}
