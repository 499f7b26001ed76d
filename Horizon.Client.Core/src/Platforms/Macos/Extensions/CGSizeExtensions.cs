/*
 * Converts a CoreGraphics size to an Avalonia Size by widening width and height to double.
 */
using CoreGraphics;
using Avalonia;

namespace Horizon.Client.Platforms.Macos.Extensions
{
    public static class CGSizeExtensions
    {
        public static Size ToSize(this CGSize @this) => new Size((double)@this.Width, (double)@this.Height);
    }
}
