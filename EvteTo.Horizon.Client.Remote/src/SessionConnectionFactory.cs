/*
 * Builds a session connection by creating a remote window from the given remote context, using the
 * window's data context as the connection and attaching the session to it.
 */
using System.Windows;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.Controls.Extensions;
using EvteTo.Horizon.Client.Remote.Views;

namespace EvteTo.Horizon.Client.Remote
{
    public class SessionConnectionFactory : ISessionConnectionFactory
    {

        public SessionConnectionFactory()
        {
        }

        public ISessionConnection CreateRemoteConnection(ISession session, IHorizonRemoteContext hzRemoteContext)
        {
            // With Manual startup, WPF places the window using its Left and Top values instead of
            // centering it.
            RemoteWindow remoteWindow = new RemoteWindow(hzRemoteContext) { WindowStartupLocation = WindowStartupLocation.Manual };
            // If the data context is not an ISessionConnection, the cast yields null, no session
            // is set, and null is returned.
            ISessionConnection sessionConnection = remoteWindow.DataContext as ISessionConnection;

            if (sessionConnection != null) {
                sessionConnection.Session = session;
            }

            remoteWindow.EnsureHandle();

            return sessionConnection;
        }
    }
}
