/*
 * Unpacks the running bundle into a new random folder under the temp path and opens its
 * AttachedContainer subfolder with the shell. Failures are logged rather than thrown. The
 * unbinder's temporary files are removed whether or not the unpack succeeded.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Diagnostics;
using System.IO;

namespace EvteTo.ViewClient.Utilities;

internal class ExtractFiles
{
    // Extracting bundle contents
    public static void Extract(BootstrapperApplication bootstrapperApplication)
    {
        // The bundle path comes from the engine variable WixBundleOriginalSource.
        string filepath = bootstrapperApplication.Engine.StringVariables["WixBundleOriginalSource"];
        // A random file name gives a fresh folder for every extraction, so repeated runs do not
        // collide.
        string tempDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Microsoft.Tools.WindowsInstallerXml.Unbinder unbinder = null;
        try
        {
            unbinder = new Microsoft.Tools.WindowsInstallerXml.Unbinder();
            unbinder.Unbind(filepath, Microsoft.Tools.WindowsInstallerXml.OutputType.Bundle, tempDirectory);
            ViewClientBA.LogMessage("Extracting packages to: " + tempDirectory.ToString(), ViewClientBA.GetMethodName());
            // Open the extracted folder in file explorer
            Process.Start(tempDirectory + "\\AttachedContainer");
        }
        catch (Exception e)
        {
            ViewClientBA.LogMessage("ERROR: " + e.ToString(), ViewClientBA.GetMethodName());
        }
        finally
        {
            // The unbinder is null only if its constructor threw, so cleanup is skipped in that
            // case alone.
            if (unbinder != null)
            {
                unbinder.DeleteTempFiles();
            }
        }
    }
}
