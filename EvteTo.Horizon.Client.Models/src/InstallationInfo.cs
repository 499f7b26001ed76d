/*
 * Read-only view of an SDK installation record, where the up-to-date state, Id and installed
 * version are each read from the wrapped object on every access.
 */
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class InstallationInfo : Contracts.IInstallationInfo
    {
        private IHorizonInstallationInfo installationInfo;

        public InstallationInfo(IHorizonInstallationInfo installationInfo)
        {
            this.installationInfo = installationInfo;
        }

        public bool UpToDate => installationInfo.UpToDate;

        public string Id => installationInfo.Id;

        public string InstalledVersion => installationInfo.InstalledVersion;
    }
}
