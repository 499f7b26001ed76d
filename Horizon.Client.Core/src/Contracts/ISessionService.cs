namespace Horizon.Client.Contracts
{
    /// <summary>
    /// the service to handle session creation and termination
    /// </summary>
    public interface ISessionService
    {
        void SessionConnecting(ISession session);

        void SessionLoading(ISession session);

        void SessionConnected(ISession session);

        /// <summary>
        /// error carries the disconnect reason text.
        /// </summary>
        void SessionDisconnected(ISession session, string error);

        void SessionEmptied(ISession session);
    }
}
