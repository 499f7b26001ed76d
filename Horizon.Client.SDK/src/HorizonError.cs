namespace Horizon.Client.SDK;

/// <summary>
/// It contains the message for API calls from application.
/// </summary>
public class HorizonError
{
    /// <summary>
    /// Error message in form of string.
    /// </summary>
    public string? Message { get; set; }
}
