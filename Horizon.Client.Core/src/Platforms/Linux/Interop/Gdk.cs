using Avalonia;
using Horizon.Client.SDK;
using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Linux.Interop
{
    using GdkWindow = IntPtr;
    using GdkDisplay = IntPtr;
    using GdkMonitor = IntPtr;

    public static class GdkRectangleExtensions
    {
        /// <summary>
        /// Copies coordinates with no scaling, e.g. x=10, y=20, width=800, height=600 gives
        /// Rect(10, 20, 800, 600).
        /// </summary>
        public static Rect ToRect(this GdkRectangle r) => new Rect(r.x, r.y, r.width, r.height);
    }

    /// <summary>
    /// Handle types are plain IntPtr aliases, so passing a display where a window is expected is
    /// not caught at compile time.
    /// </summary>
    public static class Gdk
    {
        // Logically depends on Gtk support in the system even though we don't use anything very GUI-oriented,
        // so just returning this for consistency with the other libraries
        private const string GdkName = "libgdk-3.so.0";

        /// <summary>
        /// Reading Gtk.Initialized forces Gtk's static initializer to run before any GDK import
        /// here is called.
        /// </summary>
        static Gdk()
        {
            // Guaranteed to point to at least the libgtk-3 library. In normal use the plugin's gtk modules are already loaded.
            var test = Gtk.Initialized;
        }

        private static GdkDisplay display = IntPtr.Zero;
        public static GdkDisplay DefaultDisplay
        {
            get
            {
                // A zero result is not treated as cached, so the lookup is retried on the next
                // read.
                if (display == IntPtr.Zero) display = gdk_display_get_default();
                return display;
            }
        }

        /*
         * Public methods for accessing selected GDK APIs.
         */
        public static GdkWindow GetForeignWindow(IntPtr x11_window) => gdk_x11_window_foreign_new_for_display(DefaultDisplay, x11_window);

        /*
         * Library imports
         */
        [DllImport(GdkName)] private static extern GdkWindow gdk_x11_window_foreign_new_for_display(GdkDisplay p0, IntPtr p1);
        [DllImport(GdkName)] public static extern IntPtr gdk_x11_window_get_xid(GdkWindow p0);
        [DllImport(GdkName)] public static extern IntPtr gdk_set_allowed_backends(HorizonNativeString p0);
        [DllImport(GdkName)] public static extern IntPtr gdk_display_get_default();
        /// <summary>
        /// Valid indexes run from 0 to gdk_display_get_n_monitors minus one.
        /// </summary>
        [DllImport(GdkName)] public static extern IntPtr gdk_display_get_monitor(IntPtr p0, Int32 p1);
        [DllImport(GdkName)] public static extern Int32 gdk_display_get_n_monitors(IntPtr p0);
        [DllImport(GdkName)] public static extern bool gdk_monitor_is_primary(IntPtr p0);
        /// <summary>
        /// The caller owns the GdkRectangle that GDK fills in.
        /// </summary>
        [DllImport(GdkName)] public static extern unsafe void gdk_monitor_get_geometry(IntPtr p0, /* out */ GdkRectangle* p1);
        [DllImport(GdkName)] public static extern unsafe void gdk_monitor_get_workarea(IntPtr p0, /* out */ GdkRectangle* p1);
        [DllImport(GdkName)] public static extern int gdk_monitor_get_scale_factor(IntPtr p0);
        [DllImport(GdkName)] public static extern void gdk_window_set_transient_for(GdkWindow p0, GdkWindow p1);
    }
}
