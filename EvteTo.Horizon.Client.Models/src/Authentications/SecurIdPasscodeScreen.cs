using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "SecurID PIN and Passcode" screen.
    /// </summary>
    internal class SecurIdPasscodeScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "SecurIdPasscode";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "SecurIdPasscode" tells this
        /// sign-in step apart.
        /// </summary>
        public SecurIdPasscodeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
