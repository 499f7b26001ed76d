using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SecurID wait for new PIN" screen.
    /// </summary>
    internal class SecurIdWaitScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "SecurIdWait";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "SecurIdWait" tells this sign-in
        /// step apart.
        /// </summary>
        public SecurIdWaitScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
