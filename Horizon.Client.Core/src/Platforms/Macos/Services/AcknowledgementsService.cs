/*
 * Opens the bundled open-source license text file from the app's resource folder with the system's
 * default handler for that file.
 */
using AppKit;
using Foundation;
using Horizon.Client.Contracts;

namespace Horizon.Client.Platforms.Macos.Services;

public class AcknowledgementsService : IAcknowledgementsService
{
    public void LoadAcknowledgements()
    {
        var ns = new NSUrl("file://" + NSBundle.MainBundle.ResourcePath + "/open_source_licenses.txt");
        NSWorkspace.SharedWorkspace.OpenUrl(ns);
    }
}
