/*
 * Groups an app's id and name with its settable extensions and XML preference.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences;

using System.Xml.Linq;

public interface IAppExtensionInfo
{
  XElement Preference { get; }
  string AppId { get; }
  string AppName { get; }
  IEnumerable<IAppExtension> Extensions { get; set; }
}
