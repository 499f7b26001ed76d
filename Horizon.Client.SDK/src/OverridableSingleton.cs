namespace Horizon.Client.SDK;

/// <summary>
/// Holds one instance built on first use by the factory, unless an override was set.
/// </summary>
public class OverridableSingleton<T>(Func<T> factory) where T : class
{
    private readonly Lazy<T> defaultInstance = new(factory);

    private T? overrideInstance;

    public T Current => overrideInstance ?? defaultInstance.Value;

    public void SetOverride(T instance)
    {
        overrideInstance = instance;
    }
}
