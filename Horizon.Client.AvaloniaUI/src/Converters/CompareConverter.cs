/*
 * Closes the generic compare converter over object, so it can be named without type arguments.
 */
namespace Horizon.Client.Converters;

public sealed class CompareConverter : CompareConverter<object>
{
}
