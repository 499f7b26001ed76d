/*
 * Reads the DescriptionAttribute text from enum members and falls back to the member name when the
 * attribute is absent.
 */
using System.ComponentModel;
using System.Reflection;

namespace Horizon.Client.Extensions;

public static class EnumDescription
{
    public static string GetDescription(this Enum value)
    {
        var description = value.ToString();
        // Any reflection failure is swallowed and the ToString text is returned. For example, a
        // combined flags value or an undefined number has no matching field.
        try
        {
            var objs = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute),
                false) as DescriptionAttribute[];
            if (objs != null && objs.Length > 0)
                description = objs[0].Description;
        }
        catch
        {
        }

        return description;
    }

    public static string[] GetDescriptions(Type enumType)
    {
        var val = new List<string>();
        try
        {
            // For an enum type, the public fields are its declared members plus one special field
            // that holds the underlying value.
            var fieldinfos = enumType.GetFields();
            foreach (var fi in fieldinfos)
            {
                // This skips the underlying-value field, so only declared members are listed.
                if (fi.IsSpecialName)
                    continue;

                var name = fi.Name;
                var objs = fi.GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];
                if (objs != null && objs.Length > 0)
                    name = objs[0].Description;

                val.Add(name);
            }
        }
        catch
        {
        }

        // If an error occurs partway through, the names collected so far are still returned.
        return val.ToArray();
    }
}
