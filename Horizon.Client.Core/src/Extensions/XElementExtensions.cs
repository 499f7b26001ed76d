/*
 * Helpers for LINQ to XML: one finds or creates a child element matched by name and an optional
 * attribute, the other reads an attribute as a typed value with a fallback.
 */
using System.Xml.Linq;

namespace Horizon.Client.Extensions
{
    public static class XElementExtensions
    {
        public static XElement RequireElement(this XElement element, string name, string? key = null, string? value = null)
        {
            foreach (var item in element.Elements(name))
            {
                // With a key, a child is skipped unless CompareNoCase of its key attribute against
                // value gives 0; with no key, the first child of that name wins.
                if (key != null && item.Attribute(key)?.Value.CompareNoCase(value) != 0)
                    continue;

                return item;
            }

            // When nothing matches, a new child is appended and returned, so callers always
            // receive an element.
            var newElement = new XElement(name);
            if (key != null)
                newElement.SetAttributeValue(key, value);
            element.Add(newElement);
            return newElement;
        }

        public static T? GetAttributeValue<T>(this XElement element, string name, T? defaultValue = default)
        {
            var attribute = element.Attribute(name);
            if (attribute == null)
            {
                return defaultValue;
            }

            var type = typeof(T);
            var value = attribute.Value;

            // An enum tries the attribute as a member name first, then as a defined integer; "7"
            // for an enum with no member 7 falls through to the default.
            if (type.IsEnum)
            {
                // Try by name first by default.
                if (Enum.IsDefined(type, value))
                {
                    return (T?)Enum.Parse(type, value);
                }
                // Try by integer value if the name does not match.
                if (int.TryParse(value, out var val) && Enum.IsDefined(type, val))
                {
                    return (T?)Enum.ToObject(type, val);
                }
            }
            // The T is able to be converted by `Convert.ChangeType`
            // Refer to https://docs.microsoft.com/en-us/dotnet/api/system.convert.changetype?view=net-6.0#parameters
            else if (type.GetInterface("System.IConvertible") != null)
            {
                try
                {
                    // A failed conversion, such as "abc" for int, is swallowed and the default is
                    // returned.
                    return (T)Convert.ChangeType(value, type);
                }
                catch { }
            }

            return defaultValue;
        }
    }
}
