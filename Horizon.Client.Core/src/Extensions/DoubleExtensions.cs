namespace Horizon.Client.Extensions;

public static class DoubleExtensions
{
    /// <summary>
    ///     将 double 值四舍五入为 int。
    /// </summary>
    public static int ToInt32(this double value)
    {
        // Halves round away from zero, so 2.5 gives 3 and -2.5 gives -3; values beyond the int
        // range overflow the cast.
        return value > 0 ? (int)(value + 0.5) : (int)(value - 0.5);
    }

    /// <summary>
    ///     Clamps the value to the range; min and max may be given in either order.
    /// </summary>
    public static double Clamp(this double val, double min, double max)
    {
        // The bounds are swapped so that Clamp(5, 10, 0) returns 5.
        if (min > max)
        {
            var t = max;
            max = min;
            min = t;
        }

        if (val < min)
            return min;

        if (val > max)
            return max;

        return val;
    }

    public static bool AreClose(this double value, double other, double epsilon = double.Epsilon)
    {
        // With the default epsilon, only values that are equal or differ by the smallest subnormal
        // count as close.
        return Math.Abs(value - other) <= epsilon;
    }
}
