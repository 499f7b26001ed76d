/*
 * Turns session lifecycle callbacks into log entries and Prism events. Each method logs the
 * session Id and then publishes the event for its lifecycle stage. Every method reads session.Id
 * before publishing, so a null session throws at the log call and no event is raised.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Events;
    namespace Horizon.Client.Models.Services;

    #pragma warning disable NLog001
    /// <summary>
    /// Connecting and loading are logged at Debug level, while connected, disconnected and emptied
    /// are logged at Info level.
    /// </summary>
    public class SessionService(IEventAggregator eventAggregator, ILoggerFactory loggerFactory) : ISessionService
    {
        private readonly IEventAggregator eventAggregator = eventAggregator;
        private readonly ILogger logger = loggerFactory.GetLogger<SessionService>();

        public void SessionConnecting(ISession session)
        {
            logger
                .For(nameof(SessionConnecting), 40)
                .Debug("Session {session} is connecting.", session.Id);
            eventAggregator.GetEvent<SessionConnectingEvent>()
                .Publish(session);
        }

        public void SessionLoading(ISession session)
        {
            logger
                .For(nameof(SessionLoading), 50)
                .Debug("Session {session} is loading.", session.Id);
            eventAggregator.GetEvent<SessionLoadingEvent>()
                .Publish(session);
        }

        public void SessionConnected(ISession session)
        {
            logger
                .For(nameof(SessionConnected), 60)
                .Info("Session {session} connected.", session.Id);
            eventAggregator.GetEvent<SessionConnectedEvent>()
                .Publish(session);
        }

        /// <summary>
        /// Only the disconnect event wraps its payload in args, pairing the session with the error
        /// text. The other events publish the session itself.
        /// </summary>
        public void SessionDisconnected(ISession session, string error)
        {
            logger
                .For(nameof(SessionDisconnected), 71)
                .Info("Session {session} disconnected: {error}", session.Id, error);
            eventAggregator.GetEvent<SessionDisconnectedEvent>()
                .Publish(new SessionDisconnectedEventArgs {Session = session, Error = error});
        }

        public void SessionEmptied(ISession session)
        {
            logger.For(nameof(SessionEmptied), 86)
                .Info("Session {session} emptied.", session.Id);
            eventAggregator.GetEvent<SessionEmptiedEvent>()
                .Publish(session);
        }

    }
    #pragma warning restore NLog001
