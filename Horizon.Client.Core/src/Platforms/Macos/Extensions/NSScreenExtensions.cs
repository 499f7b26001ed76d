/*
 * Reads a screen's CoreGraphics display id from its AppKit device description, then asks
 * CoreGraphics whether that display mirrors another display.
 */
using System.Runtime.InteropServices;
using AppKit;

namespace Horizon.Client.Platforms.Macos.Extensions
{
    public static class NSScreenExtensions
    {
        [DllImport("/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics", EntryPoint = "CGDisplayMirrorsDisplay")]
        private static extern uint CGDisplayMirrorsDisplay(uint displayId);

        public static uint GetDisplayId(this NSScreen self)
        {
            // A missing NSScreenNumber entry, or one that is not an NSNumber, makes this line
            // throw.
            return ((Foundation.NSNumber)self.DeviceDescription["NSScreenNumber"]).UInt32Value;
        }

        public static bool IsMirroredDisplay(this NSScreen self)
        {
            var result = CGDisplayMirrorsDisplay(self.GetDisplayId());
            // CGDisplayMirrorsDisplay returns the id of the display being mirrored, or zero when
            // there is none.
            return result != 0;
        }
    }
}
