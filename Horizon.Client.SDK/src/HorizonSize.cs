namespace Horizon.Client.SDK;

/// <summary>
/// A size in pixels.
/// </summary>
public struct HorizonSize(int width, int height)
{
    public int Width { get; set; } = width;

    public int Height { get; set; } = height;

    /// <summary>
    /// Both sides multiplied by the factor and rounded to whole pixels.
    /// </summary>
    public readonly HorizonSize Scale(double factor)
        => new((int)Math.Round(Width * factor), (int)Math.Round(Height * factor));
}
