using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a "Windows password" screen.
    /// </summary>
    internal class WindowsPasswordScreen : AuthenticationScreen
    {
        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => "WindowsPassword";

        /// <summary>
        /// Adds nothing to the base screen; only the fixed Name "WindowsPassword" tells this
        /// sign-in step apart.
        /// </summary>
        public WindowsPasswordScreen(IServer server, IHorizonAuthentication authentication)
            : base(server, authentication)
        {
        }
    }
}
