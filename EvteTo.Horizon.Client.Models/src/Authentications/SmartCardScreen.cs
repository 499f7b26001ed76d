using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Authentications
{
    /// <summary>
    /// Defines a SmartCard screen.
    /// </summary>
    internal class SmartCardScreen : AuthenticationScreen
    {
        /// <summary>
        /// Field for current SmartCard screen name.
        /// </summary>
        private string name;

        /// <summary>
        /// Gets the name of the current screen.
        /// </summary>
        public override string Name => name;

        /// <summary>
        /// Unlike the other screens, one class serves several smart card steps, each told apart by
        /// the caller's name.
        /// </summary>
        public SmartCardScreen(IServer server, IHorizonAuthentication authentication, string name)
            : base(server, authentication)
        {
            // Stored unchecked, so a null or empty argument becomes the screen's Name.
            this.name = name;
        }
    }
}
