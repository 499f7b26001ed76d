/*
 * Declares plugin update and installation, started against an IServer and stopped afterwards, with
 * installation deferrable by a DelayToMethod choice.
 */
using System.Collections.Generic;
using Horizon.Client.SDK;

namespace Horizon.Client.Contracts
{
   public interface IPluginInstallationService
   {
      bool ArePluginsUpToDate { get; }

      bool PluginsAvailable  { get; }

      IList<IHorizonPluginInfo> Plugins { get; }

      void UpdatePlugins();

      void  DelayInstall(DelayToMethod delayTo);

      bool InstallPlugins(IList<string> pluginIds);

      void Start(IServer server);

      void Stop();
   }
}
