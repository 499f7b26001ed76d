/*
 * Tells session plugin files, value 0, from common installation files, value 1.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum InstallFileFlag
{
  SessionPluginFile = 0x0,
  CommonInstallationFile = 0x1
}
