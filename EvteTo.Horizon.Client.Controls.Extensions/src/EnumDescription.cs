/*
 * Reflection helpers that turn enum members into text taken from their DescriptionAttribute,
 * falling back to the member name. GetDescription handles a single value, and GetDescriptions
 * lists the text for each member of a type. Both swallow any exception and return what they had
 * built so far.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace EvteTo.Horizon.Client.Controls.Extensions
{
    public static class EnumDescription
    {
        public static string GetDescription(this Enum value)
        {
            string description = value.ToString();
            try
            {
                // If the value has no named member, such as a combined flags value or an undefined
                // number, ToString yields text that matches no field. GetField then returns null,
                // the resulting exception is swallowed, and the ToString text is returned.
                if (value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false)
                        is DescriptionAttribute[] attributes && attributes.Any())
                {
                    description = attributes[0].Description;
                }
            }
            catch { }
            return description;
        }

        public static string[] GetDescriptions(Type enumType)
        {
            var descriptions = new List<string>();
            try
            {
                foreach (var field in enumType.GetFields())
                {
                    // Skips the special-name value__ field, so only the enum members are listed.
                    if (field.IsSpecialName) continue;
                    string description = field.Name;
                    if (field.GetCustomAttributes(typeof(DescriptionAttribute), false)
                            is DescriptionAttribute[] attributes && attributes.Any())
                    {
                        description = attributes[0].Description;
                    }
                    descriptions.Add(description);
                }
            }
            catch { }

            // If reflection fails partway, the descriptions gathered up to that point are still
            // returned, possibly as an empty array.
            return descriptions.ToArray();
        }
    }
}
