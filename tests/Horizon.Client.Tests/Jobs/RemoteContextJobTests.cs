/*
 * Adds to the shared session tests a check that launching an application opens a remote window
 * titled after it, and that closing that window asks, then disconnects the session.
 */
using Avalonia.Headless.XUnit;
using Horizon.Client.Assets;
using Horizon.Client.Events;
using Horizon.Client.Views.Remote;
using Prism.Events;
using Prism.Ioc;
using Xunit;
using static Horizon.Client.Tests.AppRun;

namespace Horizon.Client.Tests.Jobs;

public partial class SessionJobTests
{
    /// <summary>
    /// An application's window waits for its remote context to report it visible; closing the window ends the session.
    /// </summary>
    [AvaloniaFact]
    public void LaunchingAnApplicationShowsItsRemoteWindowAndClosingItDisconnects()
    {
        var app = Start();
        try
        {
            SignIn(app);
            Launch(app, "Notepad");
            var disconnected = false;
            // Subscribed only after Launch returns, so the flag can only be set by the disconnect
            // that follows closing the window.
            app.Container.Resolve<IEventAggregator>().GetEvent<SessionDisconnectedEvent>().Subscribe(_ => disconnected = true);

            Assert.Equal("Notepad", Remote().Title);
            Remote().Close();
            // An application window's close dialog uses the application title, not the desktop
            // title used by the desktop test.
            Press(Resources.DisconnectFromApplication_Title, Resources.OK_Text);
            // Both conditions are awaited because the disconnect event and the window's removal
            // from the tracked list are separate signals.
            Until(() => disconnected && !Windows.OfType<RemoteWindow>().Any());
        }
        finally
        {
            Stop(app);
        }
    }
}
