/*
 * One named extension with a display name and XML preference element.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences;

using System.Xml.Linq;

public interface IAppExtension
{
  XElement Preference { get; }
  string Name { get; }
  string DisplayName { get; }
}
