using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Microsoft.Extensions.Localization;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    /// <summary>
    /// Turns enum members into localized texts by using the DisplayAttribute Name, or else the
    /// member name, as the resource key.
    /// </summary>
    public static class EnumLocalizerExtensions
    {
        /// <summary>
        /// Tries to retrieve the display name for an enum.
        /// </summary>
        /// <param name="localizer">The string localizer.</param>
        /// <param name="value">The enum value to localize.</param>
        /// <param name="type">Type of enum.</param>
        /// <returns>The display name for enum.</returns>
        public static string GetDisplayName(this IStringLocalizer localizer, object value, Type type)
        {
            // The value must name a single declared member; an undefined or combined flags value
            // gives a null field and the next line throws.
            var fieldInfo = type.GetField(value.ToString());
            var displayAttribute = fieldInfo.GetCustomAttribute<DisplayAttribute>();
            // IStringLocalizer returns the key itself when no resource matches, so a missing
            // translation shows the raw key.
            return localizer.GetString(displayAttribute?.Name ?? fieldInfo.Name);
        }
        
        /// <summary>
        /// Tries to retrieve the display name for an enum.
        /// </summary>
        /// <param name="localizer">The string localizer.</param>
        /// <param name="value">The enum value to localize.</param>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <returns>The display name for enum.</returns>
        public static string GetDisplayName<T>(this IStringLocalizer localizer, T value) where T : Enum
        {
            return localizer.GetDisplayName(value, typeof(T));
        }

        /// <summary>
        /// Tries to retrieve the display names for enum values of a given type.
        /// </summary>
        /// <param name="localizer">The string localizer.</param>
        /// <param name="type">Type of enum.</param>
        /// <param name="filter">Predicate to filter out the fields of enum.</param>
        /// <returns>The display name for enum values.</returns>
        public static string[] GetDisplayNames(this IStringLocalizer localizer, Type type, 
            Predicate<FieldInfo> filter = null)
        {
            var descriptions = new List<string>();
            foreach (var field in type.GetFields())
            {
                if (field.IsSpecialName) continue; // ignore value__ field
                // The filter keeps a field when it returns true; a null filter keeps every member.
                if (filter != null && !filter(field)) continue;
                var displayAttribute = field.GetCustomAttribute<DisplayAttribute>();
                descriptions.Add(localizer.GetString(displayAttribute?.Name ?? field.Name));
            }

            return descriptions.ToArray();
        }

        /// <summary>
        /// Tries to retrieve the display names for enum values of a given type.
        /// </summary>
        /// <param name="localizer">The string localizer.</param>
        /// <param name="filter">Predicate to filter out the fields of enum.</param>
        /// <typeparam name="T">The enum type.</typeparam>
        /// <returns>The display name for enum values.</returns>
        public static string[] GetDisplayNames<T>(this IStringLocalizer localizer, Predicate<FieldInfo> filter = null)
            where T : Enum
        {
            return localizer.GetDisplayNames(typeof(T), filter);
        }
    }
}
