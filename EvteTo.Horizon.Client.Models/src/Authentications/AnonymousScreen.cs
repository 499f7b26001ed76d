using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines an "Anonymous authentication" screen.
    /// </summary>
    internal class AnonymousScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "AnonymousAuth";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "AnonymousAuth" tells this sign-in
        /// step apart.
        /// </summary>
        public AnonymousScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
