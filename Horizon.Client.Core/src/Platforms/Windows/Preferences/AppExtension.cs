using System.Xml.Linq;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Windows.Preferences;

/// <summary>
/// Wraps one Extension XML element of an AppExtensionInfo: a file extension and its display name.
/// </summary>
public class AppExtension
{
    public XElement Preference { get; private set; }

    public string? Name => Preference?.GetAttributeValue<string>("Name");

    public string? DisplayName => Preference?.GetAttributeValue<string>("DisplayName");

    public AppExtension(XElement preference) => Preference = preference ?? new XElement("Extension");

    public AppExtension(string name, string displayName)
        : this(null)
    {
        Preference.SetAttributeValue("Name", name);
        Preference.SetAttributeValue("DisplayName", displayName);
    }
}
