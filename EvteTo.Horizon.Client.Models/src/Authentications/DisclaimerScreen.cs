using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a Disclaimer screen.
    /// </summary>
    internal class DisclaimerScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "Disclaimer";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "Disclaimer" tells this sign-in
        /// step apart.
        /// </summary>
        public DisclaimerScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
