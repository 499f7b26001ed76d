/*
 * Runs a browser-based sign-in. Authenticate starts a local listener endpoint on the first port in
 * a fixed list that opens, then builds a URL to the server's /appblast/endpoint/ page carrying the
 * callback address and state. It announces the attempt through ServerAuthenticatingEvent and
 * launches that URL. Requests reaching the listener go through HttpListenerCallback, which re-arms
 * the listener and dispatches by path. The callback request checks the returned state against the
 * endpoint, passes the code on, and redirects the browser to a local auth-done page, which serves
 * localized HTML and then signals completion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using Avalonia;
using Avalonia.Platform;
using Horizon.Client.Models.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Prism.Events;
using Horizon.Client.Contracts;
using Horizon.Client.Events;

namespace Horizon.Client.Services;

public class AuthenticationEndpointService : IAuthenticationEndpointService
{
    // 优先级排序的端口列表
    static readonly int[] ports = new[] { 8185, 9186, 10187, 20288, 30289, 40290, 40875, 40876, 40877, 40878} ;

    private readonly IUriLauncherService uriLauncherService;
    private readonly IAuthenticationEndpointFactory authenticationEndpointFactory;
    private readonly IEventAggregator eventAggregator;
    private readonly IHorizonClient horizonClient;
    private readonly ILogger logger;

    public void CancelAuthentication(IAuthenticationEndpoint endpoint)
    {
        endpoint?.Stop();
    }
    /// <summary>
    /// Ports are tried in array order and the first one that starts is used. The started endpoint
    /// is returned, or null when no port could be started.
    /// </summary>
    public object Authenticate(IServer server, string tenantDomain, string prompt, string loginHint, bool domainLocked, string ota, string codeChallenge, string codeChallengeMethod)
    {
        var endpoint = authenticationEndpointFactory?.Create(server);
        foreach (var i in ports)
        {
            if (endpoint.TryStart(i))
            {
                var builder = new UriBuilder("https://" + server.Uri.Authority + "/appblast/endpoint/");

                var path = "";
                Dictionary<string, string> requestParms = new Dictionary<string, string>
                {
                    { "redirect_url", endpoint.Callback.ToString() },
                    { "domain", tenantDomain ?? ""},
                    { "state", endpoint.State }
                };
                // With an empty path, AddQueryString yields a string starting with '?' followed by
                // URL-encoded pairs, and each later call appends with '&'. A null tenantDomain is
                // sent as an empty domain.
                var query = QueryHelpers.AddQueryString(path, requestParms);
                if (domainLocked)
                {
                    query = QueryHelpers.AddQueryString(query, "auto", "true");
                }
                if (!string.IsNullOrEmpty(prompt))
                {
                    query = QueryHelpers.AddQueryString(query, "prompt", prompt);
                }
                if (!string.IsNullOrEmpty(loginHint))
                {
                    query = QueryHelpers.AddQueryString(query, "login_hint", loginHint);
                }
                if (!string.IsNullOrEmpty(ota))
                {
                    query = QueryHelpers.AddQueryString(query, "ota", ota);
                }
                if (!string.IsNullOrEmpty(codeChallenge))
                {
                    query = QueryHelpers.AddQueryString(query, "code_challenge", codeChallenge);
                    // code_challenge_method is only sent together with a code_challenge.
                    if (!string.IsNullOrEmpty(codeChallengeMethod))
                    {
                        query = QueryHelpers.AddQueryString(query, "code_challenge_method", codeChallengeMethod);
                    }
                }
                // Client type and version are always appended, and always last.
                query = QueryHelpers.AddQueryString(query, "client_type", horizonClient.ClientType);
                query = QueryHelpers.AddQueryString(query, "client_version", horizonClient.ProductVersion);
                builder.Query = query;

                if (endpoint is not null)
                {
                    // The endpoint starts waiting for a request before the event is raised and the
                    // URL launched, so it is already listening when the browser returns.
                    endpoint.BeginGetContext(HttpListenerCallback, endpoint);
                }

                eventAggregator.GetEvent<ServerAuthenticatingEvent>()?.Publish(new ServerAuthenticatingEventArgs()
                {
                    Server = server,
                    AuthenticationEndpoint = endpoint
                });
                uriLauncherService?.Launch(builder.Uri, true);
                return endpoint;
            }
        }
        return null;
    }

    private void HttpListenerCallback(IAsyncResult result)
    {
        var endpoint = result.AsyncState as IAuthenticationEndpoint;
        try
        {
            var context = endpoint.EndGetContext(result);
            ArgumentNullException.ThrowIfNull(context, "context");
            // Re-arming right after taking a request lets the next one be accepted while this one
            // is handled. If EndGetContext throws, the catch logs it and no new wait begins, which
            // ends the loop.
            endpoint.BeginGetContext(HttpListenerCallback, endpoint);

            logger?.For().Debug("Handling request: {Url}", context.Request.Url);
            // Only GET and OPTIONS are handled; any other method is logged and otherwise ignored.
            if (0 != context.Request.HttpMethod.CompareNoCase("GET") && 0 != context.Request.HttpMethod.CompareNoCase("OPTIONS"))
            {
                logger?.For().Warn("Ignore the {HttpMethod} request.", context.Request.HttpMethod);
                return;
            }

            // The path is lowercased, so path matching ignores case.
            switch (context.Request.Url.LocalPath.ToLower())
            {
                case "/view-client/callback":
                    // On the callback path, an OPTIONS request gets only CORS headers, while a GET
                    // is treated as the sign-in result.
                    if (string.Equals(context.Request.HttpMethod, "OPTIONS"))
                    {
                        HandleOPTIONSPreflight(endpoint, context);
                    }
                    else
                    {
                        HandleAuthCallback(endpoint, context);
                    }
                    break;
                case "/view-client/auth-done":
                    HandleAuthDone(endpoint, context);
                    break;
                case "/favicon.ico":
                    HandleFavicon(endpoint, context);
                    break;
                default:
                    logger?.For().Warn("Ignore the Unexpected request: {Url}", context.Request.Url);
                    break;
            }
        }
        catch (Exception ex)
        {
            logger?.For().Exception(ex, "Failed to handle the HTTP request of authentication {State}.", endpoint.State);
        }
    }

    private void HandleAuthCallback(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        var request = context.Request;
        var response = context.Response;
        // Any non-empty graceful_quit value closes the request and asks the client to quit, before
        // any state check.
        if (!string.IsNullOrEmpty(request.QueryString.Get("graceful_quit")))
        {
            response.Close();
            endpoint.QuitClientGracefully();
            return;
        }

        var state = request.QueryString.Get("state");
        // AllowReadingFromString lets "v":"2" read as version 2, in the same way as "v":2.
        var option = new JsonSerializerOptions { NumberHandling = JsonNumberHandling.AllowReadingFromString };
        // state is Base64 of UTF-8 JSON shaped like AuthenticationEndpointState. A missing or
        // malformed value throws here, and HttpListenerCallback's catch logs it.
        var stateJson = Encoding.UTF8.GetString(Convert.FromBase64String(state));
        var endpointState = JsonSerializer.Deserialize<AuthenticationEndpointState>(stateJson, option);

        // A state that does not match this endpoint's own is dropped, so only the sign-in this
        // endpoint started is accepted.
        if (endpoint.State != endpointState.State)
        {
            logger?.For().Warn("Ignore the unexpected request state: {State}", endpointState.State);
            return;
        }

        endpoint.OnAuthCallback(request.QueryString.Get("code"), endpointState.Domain, endpointState.Version);
        // The redirect stays on the same local host and port, so the auth-done request comes back
        // to this listener.
        response.Redirect("http://" + request.Url.Authority + "/view-client/auth-done");

        SetCORS(context.Response);
        response.Close();
    }

    private void HandleFavicon(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        var response = context.Response;
        // The favicon request is answered with the bytes of the client logo SVG, with the length
        // taken from the asset stream.
        using var stream = AssetLoader.Open(new Uri("avares://Horizon.Client.AvaloniaUI/Assets/client_logo.svg"));
        response.ContentLength64 = stream.Length;
        stream.CopyTo(response.OutputStream);
        response.Close();
    }
    
    private void HandleOPTIONSPreflight(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        var response = context.Response;
        SetCORS(response);
        response.Close();
    }

    private void HandleAuthDone(IAuthenticationEndpoint endpoint, HttpListenerContext context)
    {
        var response = context.Response;
        SetCORS(response);

        string pageTemplate, pageContent;
        using (var stream = AssetLoader.Open(new Uri("avares://Horizon.Client.AvaloniaUI/Assets/AuthDone.html")))
        {
            pageTemplate = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
        }
        
        // The four placeholders in the HTML template are replaced with the localized application
        // name, a title and two lines of text.
        pageContent = pageTemplate.Replace("__TITAN_AUTH_DONE_HEADER_TITLE__", Assets.Resources.ApplicationName)
            .Replace("__TITAN_AUTH_DONE_TITLE__", Assets.Resources.AuthDone_Title)
            .Replace("__TITAN_AUTH_DONE_CONTENT1__", Assets.Resources.AuthDone_SignedIn)
            .Replace("__TITAN_AUTH_DONE_CONTENT2__", Assets.Resources.AuthDone_Close);

        var buffer = Encoding.UTF8.GetBytes(pageContent);
        // ContentLength64 is set from the UTF-8 byte count, not the character count.
        response.ContentLength64 = buffer.Length;
        response.OutputStream.Write(buffer, 0, buffer.Length);
        response.Close();

        // OnAuthDone runs only after the page has been written and the response closed.
        endpoint.OnAuthDone();
    }

    private void SetCORS(HttpListenerResponse response)
    {
        // These headers allow any origin, plus the same two methods that HttpListenerCallback
        // accepts.
        response.Headers.Add("Access-Control-Allow-Origin", "*");
        response.Headers.Add("Access-Control-Allow-Headers", "Content-Type,Authorization");
        response.Headers.Add("Access-Control-Allow-Methods", "GET,OPTIONS");
    }

    public AuthenticationEndpointService(
        ILoggerFactory loggerFactory,
        IEventAggregator eventAggregator,
        IAuthenticationEndpointFactory authenticationEndpointFactory,
        IUriLauncherService uriLauncherService,
        IHorizonClient horizonClient)
    {
        // The logger category is given as a plain string rather than derived from a type.
        this.logger = loggerFactory.CreateLogger("AuthenticationEndpointService");
        this.eventAggregator = eventAggregator;
        this.authenticationEndpointFactory = authenticationEndpointFactory;
        this.uriLauncherService = uriLauncherService;
        this.horizonClient = horizonClient;
    }
}

/// <summary>
/// Maps the decoded state JSON, whose short keys v, state and domain fill Version, State and
/// Domain.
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
