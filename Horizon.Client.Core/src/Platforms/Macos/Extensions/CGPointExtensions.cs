/*
 * Converts points between CoreGraphics CGPoint and Avalonia Point by copying X and Y, widening
 * NFloat to double.
 */
using CoreGraphics;
using Avalonia;

namespace Horizon.Client.Platforms.Macos.Extensions
{
    public static class CGPointExtensions
    {
        public static Point ToPoint(this CGPoint @this) => new Point((double)@this.X, (double)@this.Y);
        public static CGPoint ToCGPoint(this Point @this) => new CGPoint(@this.X, @this.Y);
    }
}
