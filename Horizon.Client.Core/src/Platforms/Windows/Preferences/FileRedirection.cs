/*
 * Wraps a FileRedirection element whose AppExtensionInfo children list, per application, the file
 * extensions it handles; the getter skips entries with an empty AppId and the setter rebuilds all
 * children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Horizon.Client.SDK;

namespace Horizon.Client.Platforms.Windows.Preferences;

public class FileRedirection
{
    public XElement Preference { get; private set; }

    public IEnumerable<AppExtensionInfo> AppExtensionInfos
    {
        get => Preference.Elements("AppExtensionInfo").Where(e => !string.IsNullOrEmpty(e.Attribute("AppId")!.Value)).Select(e => new AppExtensionInfo(e));
        set
        {
            // Copied first because the value may be this getter's lazy query over the same
            // element.
            var appInfos = value.ToList();
            // RemoveAll drops attributes as well as children.
            Preference.RemoveAll();
            foreach(var appInfo in appInfos)
            {
                if (!appInfo.Extensions.Any() || string.IsNullOrEmpty(appInfo.AppId))
                    continue;
                var appExtensionInfo = new AppExtensionInfo(appInfo.AppId, appInfo.AppName, appInfo.Extensions);
                Preference.Add(appExtensionInfo.Preference);
            }
        }
    }

    public FileRedirection(XElement preference) => Preference = preference ?? new XElement("FileRedirection");

    public FileRedirection(HorizonAppExtensions appExtensions)
        : this((XElement)null)
    {
    }
}
