/*
 * Maps enum members to localized display text. The lookup key is the Name of a DisplayAttribute
 * when present, otherwise the member name, and the IStringLocalizer resolves that key. The generic
 * overloads only pass typeof(T) to the Type-based ones.
 */
using System.Reflection;
using Microsoft.Extensions.Localization;
using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.Extensions
{
    public static class EnumLocalizerExtensions
    {
        public static string GetDisplayName(this IStringLocalizer localizer, object value, Type type)
        {
            // value.ToString() must match a field name. For an undefined or combined value, field
            // is null and translationKey becomes null as well.
            var field = type.GetField(value.ToString());
            var displayAttribute = field?.GetCustomAttribute<DisplayAttribute>();
            var translationKey = displayAttribute?.Name ?? field?.Name;
            // The returned LocalizedString converts implicitly to a string holding its Value.
            return localizer.GetString(translationKey);
        }

        public static string GetDisplayName<T>(this IStringLocalizer localizer, T value) where T : Enum
        {
            return GetDisplayName(localizer, value, typeof(T));
        }

        public static string[] GetDisplayNames(this IStringLocalizer localizer, Type type, Predicate<FieldInfo>? filter = null)
        {
            var names = new List<string>();
            var fieldInfos = type.GetFields();

            foreach (var it in fieldInfos)
            {
                // This skips the special field that holds the underlying value, leaving only
                // declared members.
                if (it.IsSpecialName)
                    continue;
                // A filter that returns false for a member drops it, so callers can hide members
                // from a list.
                if (filter is not null && !filter(it))
                    continue;
                var displayAttribute = it.GetCustomAttribute<DisplayAttribute>();
                var translationKey = displayAttribute?.Name ?? it.Name;
                var name = localizer.GetString(translationKey);
                names.Add(name);
            }

            return names.ToArray();
        }

        public static string[] GetDisplayNames<T>(this IStringLocalizer localizer, Predicate<FieldInfo>? filter = null) where T : Enum
        {
            return GetDisplayNames(localizer, typeof(T), filter);
        }
    }
}
