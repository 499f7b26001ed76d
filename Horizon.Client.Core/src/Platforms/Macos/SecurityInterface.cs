/*
 * Sends Objective-C messages straight to the SFCertificatePanel class through objc_msgSend, with
 * one P/Invoke declaration for each argument shape it needs. A caller first gets the shared panel
 * with GetSharedCertificatePanel and passes that pointer to the other methods. It can set a policy
 * on the panel, then show an NSArray of certificates either modally or as a sheet attached to a
 * window. The class and selector handles are created once in static fields and reused by every
 * call.
 */
using System;
using System.Runtime.InteropServices;
using Foundation;
using ObjCRuntime;
using Security;
namespace Horizon.Client.Platforms.Macos
{
    public static class SecurityInterface
    {
        private const string ObjectiveCLibrary = "libobjc.dylib";

        private static Class _sfCertificatePanelClass = new Class("SFCertificatePanel");
        private static Selector _sharedCertificatePanelSelector = new Selector("sharedCertificatePanel");
        private static Selector _setPoliciesSelector = new Selector("setPolicies:");
        private static Selector _runModalForCertificatesSelector = new Selector("runModalForCertificates:showGroup:");
        private static Selector _beginSheetForWindowSelector = new Selector("beginSheetForWindow:modalDelegate:didEndSelector:contextInfo:certificates:showGroup:");

        /// <summary>
        /// Each declaration binds the same objc_msgSend entry point with a different C# signature,
        /// so its parameter list must match the selector's arguments exactly.
        /// </summary>
        [DllImport(ObjectiveCLibrary, EntryPoint = "objc_msgSend")]
        static extern IntPtr IntPtr_objc_msgSend(IntPtr receiver, IntPtr selector);

        [DllImport(ObjectiveCLibrary, EntryPoint = "objc_msgSend")]
        static extern void void_objc_msgSend_IntPtr(IntPtr receiver, IntPtr selector, IntPtr arg1);

        [DllImport(ObjectiveCLibrary, EntryPoint = "objc_msgSend")]
        static extern IntPtr nint_objc_msgSend_IntPtr_bool(IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2);

        [DllImport(ObjectiveCLibrary, EntryPoint = "objc_msgSend")]
        static extern void void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_bool(IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5, bool arg6);

        public static IntPtr GetSharedCertificatePanel()
        {
            return IntPtr_objc_msgSend(_sfCertificatePanelClass.Handle, _sharedCertificatePanelSelector.Handle);
        }

        public static IntPtr RunModalForCertificates(IntPtr certificatePanel, NSArray certificates, bool showGroup)
        {
            // The certificates go over as the NSArray's native pointer, and the panel's
            // pointer-sized result is passed back unchanged as an IntPtr.
            return nint_objc_msgSend_IntPtr_bool(certificatePanel, _runModalForCertificatesSelector.Handle, certificates.Handle, showGroup);
        }

        public static void BeginCertificateSheetForWindow(IntPtr certificatePanel, IntPtr windowHandle, NSArray certificates, bool showGroup)
        {
            // Zero is passed for modalDelegate, didEndSelector and contextInfo, so no callback is
            // registered for when the sheet ends.
            void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr_bool(certificatePanel, _beginSheetForWindowSelector.Handle, windowHandle, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, certificates.Handle, showGroup);
        }

        public static void SetPolicies(IntPtr certificatePanel, SecPolicy secPolicy)
        {
            // The SecPolicy's native handle is sent as the single argument to setPolicies:.
            void_objc_msgSend_IntPtr(certificatePanel, _setPoliciesSelector.Handle, secPolicy.Handle);
        }
    }
}
