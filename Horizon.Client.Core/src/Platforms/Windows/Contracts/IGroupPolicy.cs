using System.Diagnostics.CodeAnalysis;

namespace Horizon.Client.Platforms.Windows.Contracts;

/// <summary>
/// One administrator policy value, read from the registry hives its scope allows.
/// </summary>
public interface IGroupPolicy
{
    [return: NotNullIfNotNull(nameof(defaultValue))]
    T? GetValue<T>(T? defaultValue = null) where T : struct;

    string? GetValue();

    string[]? GetMultiStringValue();

    System.Security.SecureString? GetSecureValue();

    IEnumerable<T?>? GetValues<T>();
}
