/*
 * Holds file redirection preference XML and its settable per-app extension infos.
 */
namespace EvteTo.Horizon.Client.Contracts.Preferences;

using System.Xml.Linq;

public interface IFileRedirection
{
  XElement Preference { get; }
  IEnumerable<IAppExtensionInfo> AppExtensionInfos { get; set; }
}
