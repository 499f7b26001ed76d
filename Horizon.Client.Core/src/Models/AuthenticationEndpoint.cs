/*
 * Runs a loopback HTTP listener that receives an OAuth redirect and forwards the code to the
 * server. TryStart binds a localhost port and sets Callback. OnAuthCallback publishes the code
 * through the event aggregator, and the subscription made in the constructor hands it to
 * SubmitAuthentication on the UI thread. Timers started by OnAuthCallback and OnAuthDone later
 * call Stop, which releases the subscription, timer and listener.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Essentials;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;
using Prism.Events;
using System;
using System.Net;
using System.Threading;

namespace Horizon.Client.Models;

public class AuthenticationEndpoint : IAuthenticationEndpoint
{
    private IEventAggregator eventAggregator;
    private readonly IServerService serverService;
    
    private ILogger logger;

    private SubscriptionToken? subscription;
    private Timer? timeout;
    private bool disposed;
    private HttpListener? httpListener;

    public string State { get; private set; }
    public Uri Callback { get; private set; }
    public IServer Server { get; private set; }

    public AuthenticationEndpoint(IServer server, ILoggerFactory loggerFactory, IEventAggregator eventAggregator, IServerService serverService)
    {
        this.eventAggregator = eventAggregator;
        this.serverService = serverService;
        logger = loggerFactory.GetLogger<AuthenticationEndpoint>();
        // Process id, clock ticks and a new GUID together make the value distinct for each
        // endpoint; in this class it is used to tag log lines.
        State = $"{Platform.Current.ProcessId}-{DateTime.Now.Ticks}-{Guid.NewGuid()}";
        
        logger.For().Debug("New authentication endpoint for '{State}'", State);
        Server = server;

        // Any endpoint still subscribed receives every published callback, including ones
        // published by other endpoints.
        subscription = eventAggregator.GetEvent<ServerOAuthCallbackEvent>().Subscribe(args =>
        {
            SubmitAuthentication(args.Code, args.Domain, args.RedirectUri, args.Version);
        }, ThreadOption.UIThread);
    }

    private void SubmitAuthentication(string code, string domain, string redirectUrl, int version)
    {
        // Dropping the subscription first means only the first callback is submitted.
        subscription?.Dispose();
        eventAggregator.GetEvent<ClientShowEvent>().Publish();

        logger.For().Debug("Submiting authentication: {State}", State);
        Server.SubmitOAuthCode(code, domain, redirectUrl, version);
    }

    public void OnAuthCallback(string code, string domain, int version)
    {
        logger.For().Debug("Handling authentication callback: {State}", State);
        eventAggregator.GetEvent<ServerOAuthCallbackEvent>().Publish(new ServerOAuthCallbackEventArgs
        {
            Code = code,
            Domain = domain,
            RedirectUri = this.Callback.ToString(),
            Version = version
        });

        // Any earlier timer is replaced, so the listener stops ten seconds after the callback; a
        // later OnAuthDone shortens this to two seconds.
        this.timeout?.Dispose();
        this.timeout = new Timer((_) =>
        {
            Stop();
        }, this, 10000, Timeout.Infinite);
    }

    public void QuitClientGracefully()
    {
        logger.For().Debug("Handling authentication callback to quit client");
        Stop();
        serverService.Shutdown(true);
    }

    public void OnAuthDone()
    {
        logger.For().Debug("Openning authentication done page: {State}", State);
        this.timeout?.Dispose();
        this.timeout = new Timer((_) =>
        {
            Stop();
        }, this, 2000, Timeout.Infinite);
    }

    public bool TryStart(int port)
    {
        try
        {
            var builder = new UriBuilder
            {
                Scheme = Uri.UriSchemeHttp,
                Host = "localhost",
                Port = port,
                Path = "/view-client/callback"
            };
            var callback = builder.Uri;

            httpListener = new HttpListener();
            httpListener.Prefixes.Add(new UriBuilder(callback) { Path = "/" }.ToString());
            httpListener.Start();
            Callback = callback;

            logger.For().Debug("Listening for {Callback}: {State}", Callback, State);
            return true;
        }
        catch
        {
            // On any failure, such as a port already in use, the partly built listener is closed
            // and false is returned with Callback unchanged, so the caller can try another port.
            httpListener?.Close();
            httpListener = null;
            return false;
        }
    }

    /// <summary>
    /// Each field is nulled after it is released, so later calls from a timer or Dispose only log;
    /// the finally block closes the listener even if Stop throws.
    /// </summary>
    public void Stop()
    {
        logger.For().Debug("Stopping the authentication endpoint.");
        subscription?.Dispose();
        subscription = null;
        timeout?.Dispose();
        timeout = null;

        try
        {
            httpListener?.Stop();
        }
        catch (Exception ex)
        {
            logger.For().Exception(ex, "Failed to stop the HTTP listener.");
        }
        finally
        {
            httpListener?.Close();
            httpListener = null;
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                Stop();
            }

            disposed = true;
        }
    }

    /// <summary>
    /// Both return null when the listener was never started or has been stopped.
    /// </summary>
    public IAsyncResult? BeginGetContext(AsyncCallback? callback, object? state) =>
        httpListener?.BeginGetContext(callback, state);

    public HttpListenerContext? EndGetContext(IAsyncResult asyncResult) =>
        httpListener?.EndGetContext(asyncResult);
}
