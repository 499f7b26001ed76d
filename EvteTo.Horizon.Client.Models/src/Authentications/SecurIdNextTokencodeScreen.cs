using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SecurID Next Token code" screen.
    /// </summary>
    internal class SecurIdNextTokencodeScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "SecurIdNextTokencode";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "SecurIdNextTokencode" tells this
        /// sign-in step apart.
        /// </summary>
        public SecurIdNextTokencodeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
