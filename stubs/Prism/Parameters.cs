// Replacement for the Prism library, which the package registry does not serve: only the members this project calls.
using System.Collections;

namespace Prism.Common;

/// <summary>
/// Ordered string-keyed values; reading a missing key gives null or the type's default.
/// </summary>
public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
{
    private readonly List<KeyValuePair<string, object>> entries = [];

    public object? this[string key] => entries.FirstOrDefault(e => e.Key == key).Value;

    public int Count => entries.Count;

    public void Add(string key, object value) => entries.Add(new(key, value));

    public bool ContainsKey(string key) => entries.Any(e => e.Key == key);

    public void FromParameters(IEnumerable<KeyValuePair<string, object>> parameters) => entries.AddRange(parameters);

    /// <summary>
    /// Enums are parsed from strings and convertible values are converted; other mismatches throw InvalidCastException.
    /// </summary>
    public T GetValue<T>(string key)
    {
        var value = this[key];
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return value switch
        {
            null => default!,
            T typed => typed,
            string text when type.IsEnum => (T)Enum.Parse(type, text),
            IConvertible when typeof(IConvertible).IsAssignableFrom(type) => (T)Convert.ChangeType(value, type),
            _ => throw new InvalidCastException($"Parameter {key} is a {value.GetType().FullName}, not a {typeof(T).FullName}")
        };
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => entries.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
