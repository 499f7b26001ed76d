namespace EvteTo.ViewClient.Utilities;

public static class DoubleExtensions
{
    /// <summary>
    /// Rounds to the nearest integer, with halves rounded away from zero.
    /// </summary>
    public static int ToInt32(this double value)
    {
        // E.g. 2.5 gives 3, -2.5 gives -3 and 2.4 gives 2. Zero takes the second branch and stays
        // 0.
        return value > 0 ? (int)(value + 0.5) : (int)(value - 0.5);
    }
}
