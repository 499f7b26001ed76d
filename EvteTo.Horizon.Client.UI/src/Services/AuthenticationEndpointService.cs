/*
 * Runs the browser-based sign-in for a server by starting a local callback listener on the first
 * free port from a fixed list and sending the user's browser to the server's endpoint page, with
 * the listener's callback URL and state in the query. A self-rearming listener callback then
 * routes each incoming request by path: the sign-in callback, a completion page, a favicon, or an
 * ignored request. The endpoint object carries the shared state string, which is sent out with the
 * browser URL and checked again when the callback arrives. Results go back to the endpoint through
 * OnAuthCallback and OnAuthDone.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Infra;
using EvteTo.Horizon.Client.Models.Contracts;
using EvteTo.Horizon.Client.SDK;
using EvteTo.Horizon.Client.UI.Properties;

namespace EvteTo.Horizon.Client.UI.Services;

public class AuthenticationEndpointService : IAuthenticationEndpointService
{
    private readonly IUriLauncherService uriLauncherService;
    private readonly IAuthenticationEndpointFactory authenticationEndpointFactory;
    private readonly IEventAggregator eventAggregator;
    private readonly IHorizonClient horizonClient;
    private readonly ILogger logger;

    /// <summary>
    /// Authenticate tries these ports in array order; the first one the endpoint can start on is
    /// used for the callback, and if none start, Authenticate returns null.
    /// </summary>
    private static readonly int[] ports =
    {
        8185, 9186, 10187, 20288, 30289, 40290, 40875, 40876, 40877, 40878
    };

    public AuthenticationEndpointService(
        IApplication app,
        IEventAggregator eventAggregator,
        IAuthenticationEndpointFactory authenticationEndpointFactory,
        IUriLauncherService uriLauncherService,
        IHorizonClient horizonClient)
    {
        this.eventAggregator = eventAggregator;
        this.logger = app.GetLogger<AuthenticationEndpointService>();
        this.authenticationEndpointFactory = authenticationEndpointFactory;
        this.uriLauncherService = uriLauncherService;
        this.horizonClient = horizonClient;
    }

    public void CancelAuthentication(IAuthenticationEndpoint endpoint)
    {
        if (endpoint != null)
        {
            endpoint.Stop();
        }
    }

    /// <summary>
    /// Returns the started endpoint, which callers can later pass to CancelAuthentication to stop
    /// it, or null when no listed port could be started; the browser is only launched after a port
    /// has been bound.
    /// </summary>
    public object Authenticate(
        IServer server,
        string tenantDomain,
        string prompt,
        string loginHint,
        bool domainLocked,
        string ota,
        string codeChallenge,
        string codeChallengeMethod)
    {
        var endpoint = this.authenticationEndpointFactory?.Create(server);
        foreach (var port in ports)
        {
            if (endpoint.TryStart(port))
            {
                // The endpoint page is always reached over https on the server's authority,
                // whatever scheme server.Uri uses.
                var urib = new UriBuilder("https://" + server.Uri.Authority + "/appblast/endpoint/");
                // Building from an empty base gives a bare query string such as
                // "?redirect_url=...&domain=&state=..."; a null tenant domain is still sent as an
                // empty domain value.
                var q = QueryHelpers.AddQueryString(
                    "",
                    new Dictionary<string, string>
                    {
                        { "redirect_url", endpoint.Callback.ToString() },
                        { "domain", tenantDomain ?? "" },
                        { "state", endpoint.State }
                    });

                if (domainLocked)
                {
                    q = QueryHelpers.AddQueryString(q, "auto", "true");
                }

                if (!string.IsNullOrEmpty(prompt))
                {
                    q = QueryHelpers.AddQueryString(q, "prompt", prompt);
                }

                if (!string.IsNullOrEmpty(loginHint))
                {
                    q = QueryHelpers.AddQueryString(q, "login_hint", loginHint);
                }

                if (!string.IsNullOrEmpty(ota))
                {
                    q = QueryHelpers.AddQueryString(q, "ota", ota);
                }

                // code_challenge_method is added only together with a non-empty code_challenge, so
                // a method given without a challenge is dropped.
                if (!string.IsNullOrEmpty(codeChallenge))
                {
                    q = QueryHelpers.AddQueryString(q, "code_challenge", codeChallenge);
                    if (!string.IsNullOrEmpty(codeChallengeMethod))
                    {
                        q = QueryHelpers.AddQueryString(q, "code_challenge_method", codeChallengeMethod);
                    }
                }

                q = QueryHelpers.AddQueryString(q, "client_type", this.horizonClient.ClientType);
                q = QueryHelpers.AddQueryString(q, "client_version", this.horizonClient.ProductVersion);

                urib.Query = q;

                // The listener starts waiting for a request before the event is published and the
                // browser is launched, so the browser's redirect back to the callback URL can be
                // received.
                if (endpoint != null)
                {
                    endpoint.BeginGetContext(new AsyncCallback(HttpListenerCallback), endpoint);
                }

                this.eventAggregator.GetEvent<ServerAuthenticatingEvent>()?.Publish(new ServerAuthenticatingEventArgs { Server = server, AuthenticationEndpoint = endpoint });
                this.uriLauncherService?.Launch(urib.Uri, true);

                return endpoint;
            }
        }

        return null;
    }

    /// <summary>
    /// Handles one accepted request per call and queues the next accept before doing any work, so a
    /// single endpoint serves the callback, the completion page and the favicon in turn.
    /// </summary>
    private void HttpListenerCallback(IAsyncResult result)
    {
        var endpoint = result.AsyncState as IAuthenticationEndpoint;
        try
        {
            var context = endpoint.EndGetContext(result);
            ArgumentNullException.ThrowIfNull(context, nameof(context));

            // Re-arming first keeps the listener accepting further requests while this one is
            // handled; when EndGetContext throws, as after the endpoint is stopped, no new accept
            // is queued and the loop ends.
            endpoint.BeginGetContext(new AsyncCallback(HttpListenerCallback), endpoint);

            this.logger.For().Debug("Handling request with {Method}: {Url}", context.Request.HttpMethod, context.Request.Url.GetLeftPart(UriPartial.Path));

            // Only GET and OPTIONS are handled; any other method is logged and the handler
            // returns.
            if (context.Request.HttpMethod.CompareNoCase("GET") != 0 && context.Request.HttpMethod.CompareNoCase("OPTIONS") != 0)
            {
                this.logger.For().Warn("Ignore the {HttpMethod} request.", context.Request.HttpMethod);
                return;
            }

            // The path is lowercased, so "/View-Client/Callback" matches the same case as
            // "/view-client/callback".
            switch (context.Request.Url.LocalPath.ToLower())
            {
                case "/view-client/callback":
                    if (string.Equals(context.Request.HttpMethod, "OPTIONS"))
                    {
                        this.HandleOPTIONSPreflight(endpoint, context);
                    }
                    else
                    {
                        this.HandleAuthCallback(endpoint, context);
                    }

                    break;
                case "/view-client/auth-done":
                    this.HandleAuthDone(endpoint, context);
                    break;
                case "/favicon.ico":
                    this.HandleFavicon(endpoint, context);
                    break;
                default:
                    this.logger.For().Warn("Ignore the Unexpected request: {Url}", context.Request.Url);
                    break;
            }
        }
        catch (Exception e)
        {
            // Any failure while handling the request, including bad base64 or JSON in the state,
            // is logged here with the endpoint's state.
            this.logger.For().Exception(e, "Failed to handle the HTTP request of authentication {State}.", endpoint.State);
        }
    }

    private void HandleAuthCallback(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;

        // Any non-empty graceful_quit value ends the flow without a code; the response is closed
        // and the endpoint is told through the boolean overload.
        if (!string.IsNullOrEmpty(request.QueryString.Get("graceful_quit")))
        {
            response.Close();
            endpoint.OnAuthCallback(true);
        }
        else
        {
            // The state parameter is base64 of UTF-8 JSON shaped like AuthenticationEndpointState;
            // because numbers may be read from strings, {"v":"2","state":"s1","domain":"d"} yields
            // Version 2.
            var state = request.QueryString.Get("state");
            var options = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowReadingFromString };
            var callbackState = JsonSerializer.Deserialize<AuthenticationEndpointState>(Encoding.UTF8.GetString(Convert.FromBase64String(state)), options);

            // A callback whose inner state differs from the endpoint's own state is not passed on
            // as a sign-in result.
            if (endpoint.State != callbackState.State)
            {
                this.logger.For().Warn("Ignore the unexpected request state: {State}", callbackState.State);
                return;
            }

            endpoint.OnAuthCallback(request.QueryString.Get("code"), callbackState.Domain, callbackState.Version);

            // The browser is sent on to the completion page on the same local authority over http,
            // which is then served by HandleAuthDone.
            response.Redirect("http://" + request.Url.Authority + "/view-client/auth-done");

            this.SetCORS(context.Response);
            response.Close();
        }
    }

    private void HandleFavicon(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;

        // The icon resource is converted to a byte array on every favicon request.
        var converter = new ImageConverter();
        var bytes = (byte[])converter.ConvertTo(Resources.viewclient, typeof(byte[]));

        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    // Even though it is not an error, just addressing this request, added CORS
    private void HandleOPTIONSPreflight(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        this.SetCORS(response);
        response.Close();
    }

    private void HandleAuthDone(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        // CORS headers are added before the body is written, because response headers cannot
        // change once output has started.
        this.SetCORS(response);

        var result = Resources.AuthDone.Replace("__TITAN_AUTH_DONE_HEADER_TITLE__", Resources.ApplicationName)
            .Replace("__TITAN_AUTH_DONE_TITLE__", Resources.AuthDone_Title)
            .Replace("__TITAN_AUTH_DONE_CONTENT1__", Resources.AuthDone_SignedIn)
            .Replace("__TITAN_AUTH_DONE_CONTENT2__", Resources.AuthDone_Close);

        byte[] bytes = Encoding.UTF8.GetBytes(result);
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();

        // The endpoint is notified only after the completion page has been written and the
        // response closed.
        endpoint.OnAuthDone();
    }

    /// <summary>
    /// Allows any origin to call the listener with GET or OPTIONS and the Content-Type and
    /// Authorization headers; used by the callback, preflight and completion responses.
    /// </summary>
    private void SetCORS(HttpListenerResponse response)
    {
        response.Headers.Add("Access-Control-Allow-Origin", "*");
        response.Headers.Add("Access-Control-Allow-Headers", "Content-Type,Authorization");
        response.Headers.Add("Access-Control-Allow-Methods", "GET,OPTIONS");
    }
}

/// <summary>
/// Payload decoded from the base64 state parameter of the callback; the JSON names are "v", "state"
/// and "domain".
/// </summary>
public struct AuthenticationEndpointState
{
    [JsonPropertyName("v")]
    public int Version { get; set; }

    [JsonPropertyName("state")]
    public string State { get; set; }

    [JsonPropertyName("domain")]
    public string Domain { get; set; }
}
