/*
 * Exposes an SDK installation file record through the contracts interface, reading every value
 * live from the wrapped object and translating its install flag.
 */
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models
{
    public class InstallationFileInfo : Contracts.IInstallationFileInfo
    {
        private IHorizonInstallationFileInfo info;
        public InstallationFileInfo(IHorizonInstallationFileInfo info)
        {
            this.info = info;
        }

        public bool UpToDate => info.UpToDate;

        public Contracts.InstallFileFlag InstallFlag
        {
            get
            {
                // Only RebootSystemToReplace becomes SystemReboot; NoInstallActionSupported and
                // any other SDK flag map to NoInstallActionSupported.
                switch (info.CodeInstallFlag)
                {
                    case HorizonInstallFileFlag.HorizonInstallFileFlag_NoInstallActionSupported:
                        return Contracts.InstallFileFlag.NoInstallActionSupported;

                    case HorizonInstallFileFlag.HorizonInstallFileFlag_RebootSystemToReplace:
                        return Contracts.InstallFileFlag.SystemReboot;

                    default:
                        return Contracts.InstallFileFlag.NoInstallActionSupported;
                }
            }
        }

        public string Id => info.Id;

        public string Version => info.Version;

        public string InstalledVersion => info.InstalledVersion;

        public string Name => info.Name;
    }
}
