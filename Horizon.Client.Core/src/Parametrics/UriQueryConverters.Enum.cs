namespace Horizon.Client.Parametrics;

/// <summary>
/// How a URI query value is turned into an option value; None keeps it as a string.
/// </summary>
public enum UriQueryConverters
{
	None,
	Boolean,
	StringArray
}
