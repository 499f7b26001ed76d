using System;
using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Linux.Interop
{
    public static class Gtk
    {
        private const string GtkName = "libgtk-3.so.0";

        private static readonly Lazy<bool> initialized = new(() =>
        {
            try
            {
                // Without a display GTK stays uninitialised and false comes back.
                return gtk_init_check(IntPtr.Zero, IntPtr.Zero);
            }
            catch (DllNotFoundException)
            {
                return false;
            }
            catch (EntryPointNotFoundException)
            {
                return false;
            }
        });

        /// <summary>
        /// The first read loads libgtk-3 (and with it libgdk-3) and initialises GTK on the default
        /// display; true when that worked.
        /// </summary>
        public static bool Initialized => initialized.Value;

        /// <summary>
        /// Parses an accelerator such as "&lt;Control&gt;&lt;Alt&gt;Delete" into a GDK key value and
        /// modifier mask; both are zero when the text can't be parsed.
        /// </summary>
        public static void GtkAcceleratorParse(HorizonNativeString accelerator, out uint key, out uint modifiers)
            => gtk_accelerator_parse(accelerator, out key, out modifiers);

        [DllImport(GtkName)] private static extern bool gtk_init_check(IntPtr argc, IntPtr argv);
        [DllImport(GtkName)] private static extern void gtk_accelerator_parse(HorizonNativeString p0, out uint p1, out uint p2);
    }
}
