/*
 * Binds the Carbon functions that turn secure event input on and off. While secure event input is
 * on, other processes are kept from reading keystrokes.
 */
using System.Runtime.InteropServices;

namespace Horizon.Client.Platforms.Macos.Interop
{
    public abstract class CarbonFramework
    {
        private const string Library = "/System/Library/Frameworks/Carbon.framework/Carbon";

        [DllImport(Library, EntryPoint = "EnableSecureEventInput")]
        public static extern void EnableSecureEventInput();

        [DllImport(Library, EntryPoint = "DisableSecureEventInput")]
        public static extern void DisableSecureEventInput();
    }
}
