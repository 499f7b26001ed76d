using Horizon.Client.Contracts;

namespace Horizon.Client
{
    /// <summary>
    /// Plain settable option holder with no checks between options. Flags left unset stay false,
    /// SkipCrlRevocation stays null, and ParametricType keeps its default.
    /// </summary>
    public class ClientApplicationStartupMode : IClientApplicationStartupMode
    {
        public ParametricType ParametricType { get; set; }
        public bool LaunchMinimized { get; set; }
        public bool InstallShortcutsThenQuit { get; set; }
        public bool Unattended { get; set; }

        /// <summary>
        /// Run without any attended user interaction
        /// </summary>
        public bool NonInteractive { get; set; }

        /// <summary>
        /// Ask for addin locking
        /// </summary>
        public bool LockServer { get; set; }

        /// <summary>
        /// command line override for whether or not to skip crl revocation.
        /// Defaults to null which means do not override the Skip CRL setting in
        /// Settings.json. A true value forces skipping CRL revocation check, a false
        /// value forces performing CRL revocation check.
        /// </summary>
        public bool? SkipCrlRevocation { get; set; }
    }
}
