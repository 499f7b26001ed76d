/*
 * Numbers the stages and failure outcomes of an auto-update run, from the update check through
 * download, verification, extraction and install.
 */
namespace Horizon.Client.Models.Services
{
   public enum AutoUpdateState
   {
      None = 0,
      UrlUnsecure = 1,
      CheckingUpdate = 2,
      CheckingFailed = 3,
      NoNewVersion = 4,
      WaitForDownload = 5,
      Downloading = 6,
      Verifying = 7,
      Extracting = 8,
      DownloadFailed = 9,
      WaitForInstall = 10,
      Installing = 11,
      Installed = 12,
      InstallFailed = 13
   }
}
