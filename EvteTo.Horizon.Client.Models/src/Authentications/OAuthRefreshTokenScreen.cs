using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines an "OAuth refresh token" screen.
    /// </summary>
    internal class OAuthRefreshTokenScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "OAuthRefreshToken";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "OAuthRefreshToken" tells this
        /// sign-in step apart.
        /// </summary>
        public OAuthRefreshTokenScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
