using System.Reflection;
using System.Security;
using Horizon.Client.SDK.Extensions;

namespace Horizon.Client.Tests;

/// <summary>
/// Stands in for an interface: a member answers the value given or set by its name (a property's without
/// get_/set_), or its type's default, and the calls are recorded (secure strings as their text at the time
/// of the call, as the caller wipes them after).
/// </summary>
public class Fake<T> : DispatchProxy where T : class
{
    public Dictionary<string, object?> Values { get; } = [];

    public List<(string Name, object?[] Args)> Calls { get; } = [];

    /// <summary>The calls of methods, not of properties or events.</summary>
    public List<(string Name, object?[] Args)> Methods { get; } = [];

    public static T Create(params (string Name, object? Value)[] values)
    {
        var proxy = DispatchProxy.Create<T, Fake<T>>();
        foreach (var (name, value) in values)
        {
            Of(proxy).Values[name] = value;
        }
        return proxy;
    }

    public static (T Instance, List<(string Name, object?[] Args)> Calls) Record(params (string Name, object? Value)[] values)
    {
        var proxy = Create(values);
        return (proxy, Of(proxy).Calls);
    }

    public static Fake<T> Of(T proxy) => (Fake<T>)(object)proxy;

    protected override object? Invoke(MethodInfo? method, object?[]? args)
    {
        var call = (method!.Name, (args ?? []).Select(a => a is SecureString s ? s.ToPlainString() : a).ToArray());
        Calls.Add(call);
        if (method.Name.StartsWith("set_"))
        {
            Values[method.Name[4..]] = args![0];
            return null;
        }
        var name = method.Name.StartsWith("get_") ? method.Name[4..] : method.Name;
        if (Values.TryGetValue(name, out var value))
        {
            return value;
        }
        if (!method.IsSpecialName)
        {
            Methods.Add(call);
        }
        return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
    }
}
