/*
 * Thin wrappers over Type.GetField, GetProperty and GetMethod. They default to non-public instance
 * members and return null for a null type.
 */
#region

using System.Reflection;

#endregion

namespace Horizon.Client.Extensions;

public static class ReflectionHelper
{
    #region Public Methods

    /// <summary>
    /// A missing member also gives null.
    /// </summary>
    public static FieldInfo? GetField(Type type, string name, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        => type?.GetField(name, bindingFlags);

    /// <summary>
    /// Always searches non-public instance fields, because this overload takes no flags.
    /// </summary>
    public static FieldInfo GetField<T>(string name)
        => GetField(typeof(T), name, BindingFlags.NonPublic | BindingFlags.Instance);

    public static PropertyInfo GetProperty(Type type, string name, BindingFlags bindingFlags)
        => type?.GetProperty(name, bindingFlags);

    /// <summary>
    /// Unlike the generic field and method helpers, this one lets the caller override the flags.
    /// </summary>
    public static PropertyInfo GetProperty<T>(string name, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        => GetProperty(typeof(T), name, bindingFlags);

    /// <summary>
    /// Looking up by name alone throws AmbiguousMatchException when several overloads match the
    /// flags.
    /// </summary>
    public static MethodInfo GetMethod(Type type, string name, BindingFlags bindingFlags = BindingFlags.NonPublic | BindingFlags.Instance)
        => type?.GetMethod(name, bindingFlags);

    public static MethodInfo GetMethod<T>(string name)
        => GetMethod(typeof(T), name, BindingFlags.NonPublic | BindingFlags.Instance);

    #endregion Public Methods
}
