using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SecurID PIN change" screen.
    /// </summary>
    internal class SecurIdPinChangeScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "SecurIdPinChange";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "SecurIdPinChange" tells this
        /// sign-in step apart.
        /// </summary>
        public SecurIdPinChangeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
