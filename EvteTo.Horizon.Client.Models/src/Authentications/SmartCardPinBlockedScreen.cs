using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SmartCard PIN blocked" screen.
    /// </summary>
    internal class SmartCardPinBlockedScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "SmartCardPinBlocked";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "SmartCardPinBlocked" tells this
        /// sign-in step apart.
        /// </summary>
        public SmartCardPinBlockedScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
