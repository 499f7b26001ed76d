using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Handlers;

/// <summary>
/// If the App is already running (Startup Mode)
/// and the process identity of the running App shows the same PID as the one sent from the URI protocol
/// and the App already has zero servers configured
/// then forward the launch to this instance of the app. Otherwise proceed normally and the app will be started.
/// </summary>
internal class UseExistingHandler : IParametricHandler
{
    IProcessIdentity processIdentity;

    IGroupPolicies groupPolicies;

    public UseExistingHandler(IProcessIdentity processIdentity, IGroupPolicies groupPolicies)
    {
        this.processIdentity = processIdentity;
        this.groupPolicies = groupPolicies;
    }

    /// <summary>
    /// Returns true only when the launch was handed to a running instance, ending processing here.
    /// </summary>
    public bool Handle(ParametricRequest request, ParametricOption? options)
    {
        if (!request.IsStartup || groupPolicies.NonInteractiveEnabled == true || options?.NonInteractive == true)
        {
            return false;
        }

        var useExisting = options?.UseExisting ?? false;
        // A group policy user-affinity setting overrides the UseExisting option in either
        // direction.
        if (groupPolicies.UserAffinity is not null)
        {
            useExisting = groupPolicies.UserAffinity.Value;
        }

        // URI launches are always offered to a running instance; other launches only when
        // useExisting is true.
        if (request.ParametricType != ParametricType.URI && useExisting is false)
        {
            return false;
        }

        // The running instance is asked to quit only for URI launches with useExisting set.
        var shouldQuit = useExisting && request.ParametricType is ParametricType.URI;

        ServerConnection? connection = GetServerConnection(request, options);

        // With no server URL there is nothing to forward, so the app starts normally.
        if (connection is not null && processIdentity.SendMessage(request.Args, connection, shouldQuit))
        {
            return true;
        }

        return false;
    }

    private ServerConnection? GetServerConnection(ParametricRequest request, ParametricOption options) =>
        String.IsNullOrEmpty(options.ServerURL) ? null : new ServerConnection
        {
            IsFromURI = request.ParametricType == ParametricType.URI,
            ServerAddress = options.ServerURL.BuildHttpsUri(),
            Mid = options.Mid,
            UserName = options.UserName,
            DomainName = options.DomainName,
            HorizonId = options.HorizonId,
            Unattended = options.Unattended ?? false,
            UnauthenticatedAccessAccount = options.UnauthenticatedAccessAccount
        };
}
