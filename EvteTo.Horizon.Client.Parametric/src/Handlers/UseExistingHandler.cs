/*
 * At startup, decides whether to hand the launch arguments to an existing client process. It
 * builds a server connection from the options and returns success only when that message is sent.
 */
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.Models;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class UseExistingHandler : ParametricHandler<ParametricPreference>
    {
        private IProcessIdentity processIdentity;

        private IGroupPolicies groupPolicies;

        public UseExistingHandler(IProcessIdentity processIdentity, IGroupPolicies groupPolicies)
        {
            this.processIdentity = processIdentity;
            this.groupPolicies = groupPolicies;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            // Skips the handoff when not starting up, or when non-interactive mode is on by group
            // policy or by option; a null flag counts as off.
            if (!options.IsStartup || (groupPolicies.NonInteractiveEnabled ?? false) || (options?.NonInteractive ?? false))
            {
                return null;
            }

            bool useExisting = options.UseExisting ?? false;

            // A user affinity group policy, when set, overrides the UseExisting option.
            if (groupPolicies.UserAffinity.HasValue)
            {
                useExisting = groupPolicies.UserAffinity.Value;
            }

            // Protocol launches always try the handoff, while other launch types need useExisting
            // to be true; for example, affinity false on a non-protocol launch returns null here.
            if (options.ParametricType != ParametricType.startProtocol && !useExisting)
            {
                return null;
            }

            bool optionValue = useExisting;
            var serverConnection = GetServerConnection(options);
            // A missing connection or a failed send returns null.
            if (serverConnection != null && processIdentity.SendMessage(options.StartArgs, serverConnection, optionValue))
            {
                return ExitCode.Success;
            }

            return null;
        }

        private IServerConnection GetServerConnection(ParametricPreference options)
        {
            if (string.IsNullOrEmpty(options.ServerURL))
            {
                return null;
            }

            // IsFromURI marks protocol launches, the URL becomes an HTTPS address, and a null
            // Unattended counts as false.
            return new ServerConnection
            {
                IsFromURI = options.ParametricType == ParametricType.startProtocol,
                ServerAddress = options.ServerURL.BuildHttpsUri(),
                Mid = options.Mid,
                UserName = options.UserName,
                DomainName = options.DomainName,
                HorizonId = options.HorizonId,
                Unattended = options.Unattended ?? false,
                UnauthenticatedAccessAccount = options.UnauthenticatedAccessAccount
            };
        }
    }
}
