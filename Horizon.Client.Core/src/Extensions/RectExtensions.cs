/*
 * Provides geometry helpers over Avalonia Rect. They find centre points, place a rect of a given
 * size centred inside another or along its top or bottom edge, scale a rect about its original
 * area, and union a sequence of rects.
 */
#region

using Avalonia;

#endregion

namespace Horizon.Client.Extensions;

public static class RectExtensions
{
    #region Public Methods

    public static Point CenterPoint(this Rect @this)
        => new((@this.Left + @this.Right) / 2, (@this.Top + @this.Bottom) / 2);

    /// <summary>
    /// Replaces the rect in place with a rect of the same size centred inside rect.
    /// </summary>
    public static void Center(this ref Rect @this, Rect rect)
    {
        @this = Center(rect, @this.Width, @this.Height);
    }

    /// <summary>
    /// An infinite width or height returns the container unchanged. For example, centring 40x20 in
    /// (0,0,100,100) gives (30,40,40,20). A size larger than the container yields negative offsets,
    /// so the result sticks out on both sides.
    /// </summary>
    public static Rect Center(this Rect @this, double width, double height)
    {
        return double.IsInfinity(width) || double.IsInfinity(height)
            ? @this
            : new Rect((@this.Left + ((@this.Width - width) / 2)), (@this.Top + ((@this.Height - height) / 2)), width, height);
    }

    public static Rect Center(this Rect @this, Size size)
    {
        return Center(@this, size.Width, size.Height);
    }

    /// <summary>
    /// Centres horizontally and aligns with the container's top edge, with the same rule for
    /// infinite sizes.
    /// </summary>
    public static Rect CenterTop(this Rect @this, double width, double height)
    {
        return double.IsInfinity(width) || double.IsInfinity(height)
            ? @this
            : new Rect((@this.Left + ((@this.Width - width) / 2)), @this.Top, width, height);
    }

    /// <summary>
    /// Centres horizontally and places the bottom edge on the container's bottom.
    /// </summary>
    public static Rect CenterBottom(this Rect @this, double width, double height)
    {
        return double.IsInfinity(width) || double.IsInfinity(height)
            ? @this
            : new Rect((@this.Left + ((@this.Width - width) / 2)), @this.Bottom - height, width, height);
    }

    /// <summary>
    /// Multiplying by the vector scales both position and size, and the ref Center overload then
    /// centres the new size in the original. For example, (10,10,100,100) scaled by 0.5 becomes
    /// 50x50 at (35,35).
    /// </summary>
    public static void CenterScale(this ref Rect @this, double scaleX, double scaleY)
    {
        var original = @this;

        @this *= new Vector(scaleX, scaleY);

        @this.Center(original);
    }

    public static Rect GetUnionRect(this IEnumerable<Rect> bounds)
    {
        // An empty sequence yields the default rect.
        var result = new Rect();

        foreach (var rect in bounds)
        {
            result = result.Union(rect);
        }

        return result;
    }

    #endregion Public Methods
}
