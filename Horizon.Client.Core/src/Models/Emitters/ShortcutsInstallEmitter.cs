/*
 * Installs shortcuts for the server only when shortcuts are configured. A group policy decides
 * when one is set; otherwise the startup mode or the server preference decides.
 */
namespace Horizon.Client.Models.Emitters;

using Horizon.Client.Contracts;

public class ShortcutsInstallEmitter : IShortcutsInstallEmitter
{
    private readonly IClientApplicationStartupMode startupMode;
    private readonly IGroupPolicies groupPolicies;
    private readonly IServer server;

    public void InstallShortcuts()
    {
        InstallShortcutInternal();
    }

    private void InstallShortcutInternal()
    {
        if (!server.IsShortcutsConfigured())
        {
            return;
        }

        // A null policy defers to the startup mode or the preference, true always installs, and
        // false never installs, whatever those two say.
        if (groupPolicies.AutoInstallShortcuts == null)
        {
            if (startupMode.InstallShortcutsThenQuit || server.ServerPreference.InstallShortcutEnabled)
            {
                server.InstallShortcutsAsync(false);
            }
        }
        else if (groupPolicies.AutoInstallShortcuts.Value) 
        {
            server.InstallShortcutsAsync(false);
        }
    }

    public ShortcutsInstallEmitter(IClientApplicationStartupMode startupMode, IGroupPolicies groupPolicies, IServer server)
    {
        this.startupMode = startupMode;
        this.groupPolicies = groupPolicies;
        this.server = server;
    }
}
