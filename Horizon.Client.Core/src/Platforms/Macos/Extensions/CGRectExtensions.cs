/*
 * Converts a CoreGraphics rectangle to an Avalonia Rect and computes the rectangle's far edges in
 * the manner of AppKit's NSMaxX and NSMaxY helpers.
 */
using System.Runtime.InteropServices;
using CoreGraphics;
using Avalonia;

namespace Horizon.Client.Platforms.Macos.Extensions
{
    public static class CGRectExtensions
    {
        /// <summary>
        /// Left and Top become the Rect origin without flipping the vertical axis, so any
        /// coordinate-system difference between the two libraries is left to the caller.
        /// </summary>
        public static Rect ToRect(this CGRect @this) => new Rect((double)@this.Left, (double)@this.Top, (double)@this.Width, (double)@this.Height);

        /// <summary>
        /// Returns NSMaxY
        /// http://developer.apple.com/library/mac/#documentation/cocoa/reference/foundation/Miscellaneous/NSGeometry_Datatypes/Reference/reference.html
        /// </summary>
        public static NFloat NSMaxY(this CGRect self)
        {
            // Origin plus extent. For example, Y of 10 with Height of 30 gives 40.
            return self.Y + self.Height;
        }

        /// <summary>
        /// Returns NSMaxX
        /// http://developer.apple.com/library/mac/#documentation/cocoa/reference/foundation/Miscellaneous/NSGeometry_Datatypes/Reference/reference.html
        /// </summary>
        public static NFloat NSMaxX(this CGRect self)
        {
            // For example, X of 5 with Width of 20 gives 25.
            return self.X + self.Width;
        }
    }
}
