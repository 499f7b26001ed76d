using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SSL security error" screen.
    /// </summary>
    internal class PeerCertificateScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "PeerCertificate";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "PeerCertificate" tells this
        /// sign-in step apart.
        /// </summary>
        public PeerCertificateScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
