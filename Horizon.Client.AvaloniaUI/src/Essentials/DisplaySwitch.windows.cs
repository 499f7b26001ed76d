/*
 * Starts the system DisplaySwitch tool from the system folder on Windows.
 */
using System;

namespace Horizon.Client.Essentials;

internal sealed class DisplaySwitchImplementation : IDisplaySwitch
{
    public void DisplaySwitch()
        => DisplaySwitchImp();

    private void DisplaySwitchImp()
        => LaunchDisplaySwitch();

    private void LaunchDisplaySwitch()
    {
        // Any failure while resolving or launching the tool is swallowed, so the call never
        // throws.
        try
        {
            var fileName = Platform.Current.GetFolderPath(Environment.SpecialFolder.System, "DisplaySwitch.exe");

            Launcher.Current.Launch(fileName);
        }
        catch (Exception)
        {
        }
    }
}
