using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines an "OAuth code" screen.
    /// </summary>
    internal class OAuthCodeScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "OAuthCode";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "OAuthCode" tells this sign-in step
        /// apart.
        /// </summary>
        public OAuthCodeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
