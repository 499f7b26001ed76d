/*
 * Computes screen rectangles for sets of monitors and tests whether two monitors share an edge.
 * Both GetBounds overloads union the Bounds of each non-null monitor through GetUnionRect. The
 * service overload first maps each int through monitorService.At, then falls back to the virtual
 * screen when the union comes out empty.
 */
#region

using Avalonia;

using Horizon.Client.Contracts;

#endregion

namespace Horizon.Client.Extensions;

public static class MonitorExtensions
{
    #region Public Methods

    /// <summary>
    /// A null sequence, an empty sequence, or one holding only nulls yields default.
    /// </summary>
    public static Rect GetBounds(this IEnumerable<IMonitor> monitors)
        => (monitors == null) || monitors.All(e => e == null)
            ? default
            : monitors.Where(e => e != null).Select(e => e.Bounds).GetUnionRect();

    public static Rect GetBounds(this IMonitorService monitorService, IEnumerable<int> monitors)
    {
        var bounds = monitors?.Select(monitorService.At)?.GetBounds() ?? default;

        // An equal-to-default result, whether from null indices or an empty union, is replaced by
        // the whole virtual screen.
        return bounds == default
            ? monitorService.VirtualScreen
            : bounds;
    }

    private static bool RangesOverlap(double start1, double end1, double start2, double end2)
        => (start1 < end2) && (end1 > start2);

    public static bool IsNeighbor(this IMonitor @this, IMonitor that)
    {
        // Monitors with the same Index are treated as one monitor, so a monitor is never its own
        // neighbour.
        if (@this == null || that == null || @this.Index == that.Index)
        {
            return false;
        }

        var thisRect = @this.Bounds;
        var thatRect = that.Bounds;

        // Shared horizontal edge: the x-ranges overlap by a positive width and one bottom equals
        // the other's top exactly. For example, (0,0,100,50) and (50,50,100,50) overlap from x=50
        // to 100 and meet at y=50.
        var horizontalMatch = Math.Min(thisRect.Right, thatRect.Right) > Math.Max(thisRect.Left, thatRect.Left)
                              && (Math.Min(thisRect.Bottom, that.Bounds.Bottom) == Math.Max(thisRect.Top, thatRect.Top));

        // Shared vertical edge: the x-ranges touch exactly and the y-ranges overlap by a positive
        // height. Rects that touch only at a corner match neither test.
        var verticalMatch = (Math.Min(thisRect.Right, thatRect.Right) == Math.Max(thisRect.Left, thatRect.Left))
                            && Math.Min(thisRect.Bottom, that.Bounds.Bottom) > Math.Max(thisRect.Top, thatRect.Top);

        return horizontalMatch || verticalMatch;
    }


    #endregion Public Methods

    #region Private Fields

    private static int tolerance = 5;

    #endregion Private Fields
}
