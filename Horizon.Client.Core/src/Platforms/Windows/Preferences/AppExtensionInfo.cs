/*
 * Wraps one XML element naming an application through AppId and AppName attributes and holding its
 * file extensions as Extension children; getters read the element live and the Extensions setter
 * rebuilds those children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Horizon.Client.Extensions;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class AppExtensionInfo
{
    public XElement Preference { get; private set; }

    public string? AppId => Preference?.GetAttributeValue<string>("AppId");

    public string? AppName => Preference?.GetAttributeValue<string>("AppName");

    public IEnumerable<AppExtension> Extensions
    {
        get => Preference.Elements("Extension").Select(e => new AppExtension(e));
        set
        {
            // Copied first because the value may be this object's own lazy Extensions getter,
            // which would yield nothing once the children are removed.
            var extensions = value.ToList();
            // RemoveNodes clears children only, so the AppId and AppName attributes stay.
            Preference.RemoveNodes();
            foreach (var appExtension in extensions)
            {
                Preference.Add(new AppExtension(appExtension.Name, appExtension.DisplayName).Preference);
            }
        }
    }

    public AppExtensionInfo(XElement preference) => Preference = preference ?? new XElement("AppExtensionInfo");

    public AppExtensionInfo(string appId, string appName, IEnumerable<AppExtension> extensions)
        : this(null)
    {
        Preference.SetAttributeValue("AppId", appId);
        Preference.SetAttributeValue("AppName", appName);
        Extensions = extensions;
    }
}
