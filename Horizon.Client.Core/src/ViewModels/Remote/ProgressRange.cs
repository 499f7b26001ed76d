namespace Horizon.Client.ViewModels.Remote;

/// <summary>
///     Provides constant values for defining the range and invalid progress indicator used in progress tracking.
/// </summary>
public class ProgressRange
{
    /// <summary>
    ///     Gets the minimum value for the progress range.
    /// </summary>
    public const int Min = 0;

    /// <summary>
    ///     Gets the maximum value for the progress range.
    /// </summary>
    public const int Max = 100;

    /// <summary>
    ///     Gets the invalid progress indicator.
    /// </summary>
    public const int Invalid = -1;
}
