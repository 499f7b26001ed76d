/*
 * Runs a localhost HTTP listener that receives one OAuth sign-in callback and passes the code to
 * the server this endpoint was created for. TryStart opens the listener and sets Callback, and
 * BeginGetContext and EndGetContext expose the listener's request loop. OnAuthCallback publishes a
 * ServerOAuthCallbackEvent. The subscription made in the constructor turns that event into a
 * single SubmitOAuthCode call on the UI thread. OnAuthCallback and OnAuthDone each arm a one-shot
 * timer that calls Stop, which releases the subscription, the timer and the listener.
 */
using System;
using System.Net;
using System.Threading;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.UI;

public class AuthenticationEndpoint : IAuthenticationEndpoint, IDisposable
{
    private IEventAggregator eventAggregator;
    private readonly IServerService serverService;
    private ILogger logger;
    /// <summary>
    /// Disposed after the first submission and cleared by Stop, so the endpoint handles at most one
    /// callback event.
    /// </summary>
    private SubscriptionToken? subscription;
    /// <summary>
    /// Holds only the most recently armed stop timer; each new timer replaces and disposes the
    /// previous one.
    /// </summary>
    private System.Threading.Timer? timeout;
    private bool disposed;
    private HttpListener? httpListener;

    /// <summary>
    /// The unique ID of the authentication endpoint.
    /// <para>The format is ProcId-TickTime-Guid, eg, 10544-638887258496222158-7dcba4ca-64ed-46a9-a046-022de9330079</para>
    /// </summary>
    public string State { get; private set; }

    /// <summary>
    /// The authentication callback address.
    /// <para>eg, http://localhost:32246/view-client/callback.</para>
    /// </summary>
    public Uri Callback { get; private set; }

    /// <summary>
    /// The server associated with the authentication endpoint.
    /// </summary>
    public IServer Server { get; private set; }

    public AuthenticationEndpoint(IServer server, IApplication app, IEventAggregator eventAggregator, IServerService serverService)
    {
        this.eventAggregator = eventAggregator;
        this.serverService = serverService;
        this.logger = app.GetLogger<AuthenticationEndpoint>();

        // Combining the process id, the current tick count and a new GUID keeps states distinct
        // across processes and across endpoints in one process.
        this.State = $"{app.ProcessId}-{DateTime.Now.Ticks}-{Guid.NewGuid()}";

        this.logger.For().Debug("New authentication endpoint for '{State}'", this.State);

        this.Server = server;

        // ThreadOption.UIThread runs the handler on the UI thread whatever thread publishes the
        // event; the null-forgiving operators assume publishers fill Code, Domain and RedirectUri.
        this.subscription = this.eventAggregator.GetEvent<ServerOAuthCallbackEvent>().Subscribe(args =>
        {
            this.SubmitAuthentication(args.Code!, args.Domain!, args.RedirectUri!, args.Version);
        }, ThreadOption.UIThread);
    }

    private void SubmitAuthentication(string code, string domain, string redirectUrl, int version)
    {
        // Disposing the subscription first makes submission one-shot, so later published callbacks
        // no longer reach this endpoint.
        this.subscription?.Dispose();

        this.eventAggregator.GetEvent<ClientShowEvent>().Publish();

        this.logger.For().Debug("Submiting authentication: {State}", this.State);

        this.Server.SubmitOAuthCode(code, domain, redirectUrl, version);
    }

    public void OnAuthCallback(string code, string domain, int version)
    {
        this.logger.For().Debug("Handling authentication callback: {State}", this.State);

        // The redirect URI sent with the code is this endpoint's own listening address, so
        // Callback must already be set by a successful TryStart.
        this.eventAggregator.GetEvent<ServerOAuthCallbackEvent>().Publish(new ServerOAuthCallbackEventArgs
        {
            Code = code,
            Domain = domain,
            RedirectUri = this.Callback.ToString(),
            Version = version,
        });

        // A due time of 10000 ms with an infinite period fires once, on a thread-pool thread.
        this.timeout?.Dispose();

        this.timeout = new System.Threading.Timer(_ =>
        {
            this.Stop();
        }, this, 10000, Timeout.Infinite); // Stop when done.
    }

    public void OnAuthCallback(bool gracefulQuit = true)
    {
        this.logger.For().Debug("Handling authentication callback to quit client: {gracefulQuit}", gracefulQuit);

        if (gracefulQuit)
        {
            this.Stop();
            this.serverService.Shutdown(true);
        }
    }

    public void OnAuthDone()
    {
        this.logger.For().Debug("Openning authentication done page: {State}", this.State);

        // Replacing the timer shortens any 10-second stop armed by OnAuthCallback to 2 seconds.
        this.timeout?.Dispose();

        this.timeout = new System.Threading.Timer(_ =>
        {
            this.Stop();
        }, this, 2000, Timeout.Infinite); // Give 2 seconds for the done page, even authentication error occurs.
    }

    public bool TryStart(int port)
    {
        try
        {
            Uri callback = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttp,
                Host = "localhost",
                Port = port,
                Path = "/view-client/callback",
            }.Uri;

            this.httpListener = new HttpListener();
            this.httpListener.Prefixes.Add(new UriBuilder(callback) { Path = "/" }.ToString());
            this.httpListener.Start();

            // Assigned only after Start succeeds, so a failed attempt leaves any earlier Callback
            // value unchanged.
            this.Callback = callback;
            this.logger.For().Debug("Listening for {Callback}: {State}", this.Callback, this.State);

            return true;
        }
        catch
        {
            // On any failure the partly built listener is closed and cleared, and false is
            // returned instead of an exception.
            this.httpListener?.Close();
            this.httpListener = null;
            return false;
        }
    }

    public void Stop()
    {
        this.logger.For().Debug("Stopping the authentication endpoint.");

        this.subscription?.Dispose();
        this.subscription = null;

        this.timeout?.Dispose();
        this.timeout = null;

        try
        {
            this.httpListener?.Stop();
        }
        catch (Exception e)
        {
            this.logger.For().Exception(e, "Failed to stop the HTTP listener.");
        }
        finally
        {
            // Close runs in finally so the listener is released and cleared even if Stop throws,
            // which lets Stop be called repeatedly.
            this.httpListener?.Close();
            this.httpListener = null;
        }
    }

    public void Dispose()
    {
        this.Dispose(disposing: true);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so disposal calls Stop at most once.
        if (this.disposed)
        {
            return;
        }

        if (disposing)
        {
            this.Stop();
        }

        this.disposed = true;
    }

    public IAsyncResult? BeginGetContext(AsyncCallback callback, object? state)
    {
        // Both pass-throughs return null when no listener is open, either before TryStart succeeds
        // or after Stop.
        return this.httpListener?.BeginGetContext(callback, state);
    }

    public HttpListenerContext? EndGetContext(IAsyncResult asyncResult)
    {
        return this.httpListener?.EndGetContext(asyncResult);
    }
}
