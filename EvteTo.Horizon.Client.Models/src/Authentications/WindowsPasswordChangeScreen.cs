using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "Windows password change" screen.
    /// </summary>
    internal class WindowsPasswordChangeScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "WinPwdChange";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "WinPwdChange" tells this sign-in
        /// step apart.
        /// </summary>
        public WindowsPasswordChangeScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
