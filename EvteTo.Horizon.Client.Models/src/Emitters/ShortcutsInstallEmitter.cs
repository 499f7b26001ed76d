/*
 * Decides for one server whether its shortcuts are installed at once, offered through a
 * confirmation event, or left alone. Nothing happens unless the server reports configured
 * shortcuts or its preference lists at least one.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;

namespace EvteTo.Horizon.Client.Models.Emitters
{
    internal class ShortcutsInstallEmitter
    {
        private readonly IEventAggregator eventAggregator;
        private readonly IGroupPolicies groupPolicies;
        private readonly IParametricPreference parametricPreference;
        private readonly IServer server;
        private readonly IServerService serverService;

        public ShortcutsInstallEmitter(IEventAggregator eventAggregator, IGroupPolicies groupPolicies, IParametricPreference parametricPreference, IServer server, IServerService serverService)
        {
            this.eventAggregator = eventAggregator;
            this.groupPolicies = groupPolicies;
            this.parametricPreference = parametricPreference;
            this.server = server;
            this.serverService = serverService;
        }

        public void InstallShortcuts()
        {
            if (server.IsShortcutsConfigured() || server.ServerPreference.Shortcuts.Count > 0)
            {
                // An unset AutoInstallShortcuts policy leaves the choice to preferences. A set
                // policy overrides them, installing when true and doing nothing when false.
                if (!groupPolicies.AutoInstallShortcuts.HasValue)
                {
                    // The null-conditional makes a missing parametricPreference count as false, so
                    // the server's InstallShortcutEnabled decides.
                    if (parametricPreference?.InstallShortcutsThenQuit == true || server.ServerPreference.InstallShortcutEnabled)
                    {
                        server.InstallShortcuts();
                    }
                    else if (server.ServerPreference.InstallShortcutPrompt)
                    {
                        // Prompting is only the fallback; if neither install nor prompt is
                        // enabled, nothing happens.
                        eventAggregator.GetEvent<ShortcutsInstallConfirmEvent>().Publish(server);
                    }
                }
                else if (groupPolicies.AutoInstallShortcuts.Value)
                {
                    server.InstallShortcuts();
                }
            }
        }
    }
}
