/*
 * Small geometry helpers. They convert a System.Drawing rectangle to a WPF Rect, find a Rect's
 * center, center a given size inside a Rect, and union a sequence of Rects. WPF types are used so
 * results work with UI Automation bounds.
 */
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using Size = System.Drawing.Size;
using System.Collections.Generic;
// use Wpf Rect/Point since this is used for wrapped UIAutomation objects
using WpfPoint = System.Windows.Point;
using WpfRect = System.Windows.Rect;

namespace EvteTo.ViewClient.Utilities;

public static class RectangleExtensions
{
    public static WpfRect ToRect(this Rectangle @this)
    {
        return new WpfRect(@this.X, @this.Y, @this.Width, @this.Height);
    }

    public static WpfPoint CenterPoint(this WpfRect @this)
    {
        // Midpoint of opposite edges, for example Rect(10, 20, 100, 40) gives (60, 40).
        return new WpfPoint((@this.Left + @this.Right) / 2, (@this.Top + @this.Bottom) / 2);
    }

    /// <summary>
    /// Keeps this rectangle's size and moves it to the center of the given rectangle.
    /// </summary>
    public static void Center(this ref WpfRect @this, WpfRect rect)
    {
        @this = Center(rect, @this.Width, @this.Height);
    }

    public static WpfRect Center(this WpfRect @this, double width, double height)
    {
        // An infinite size cannot be centered, so the outer rectangle is returned unchanged.
        if (double.IsInfinity(width) || double.IsInfinity(height))
        {
            return @this;
        }

        // Example: centering 40 by 20 inside Rect(0, 0, 100, 50) gives Rect(30, 15, 40, 20). A
        // size larger than the outer rect yields negative offsets.
        return new WpfRect(@this.Left + (@this.Width - width) / 2, @this.Top + (@this.Height - height) / 2, width, height);
    }

    public static WpfRect GetBounds(this IEnumerable<WpfRect> rects)
    {
        // Starts empty because uniting Rect.Empty with a rect gives that rect; an empty sequence
        // returns Rect.Empty.
        var ret = WpfRect.Empty;
        foreach (var i in rects)
        {
            // Union changes the local struct in place, so the bounds grow with each rectangle.
            ret.Union(i);
        }
        return ret;
    }
}
