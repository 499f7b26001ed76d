/*
 * Resolves a named entitlement on a server and launches it, applying the URL, file paths, command
 * line and SAML data from the optional parametric preference. Execute revokes any OTA value, finds
 * the entitlement, and then takes the first outcome that applies: deferral as a shadow session,
 * failure, handoff through the service, switching to an open desktop session, or a new launch
 * request. It returns false only when no entitlement is found and no shadow deferral happens.
 */
using System.Collections.Generic;
using System.Linq;
using Horizon.Client.Contracts;
using Horizon.Client.SDK;

namespace Horizon.Client.Models.Requests
{
    public class EntitlementLaunchRequest : IEntitlementAction
    {
        readonly IServerService serverService;
        /// <summary>
        /// When true, a failed exact lookup retries through LookupEntitlementwithPattern with a
        /// regex for a leading parenthesised prefix followed by a space.
        /// </summary>
        public bool CanHandleMultiVMs = false;

        public EntitlementLaunchRequest(IServerService serverService)
        {
            this.serverService = serverService;
        }

        public string Entitlement { get; set; }
        public IParametricPreference ParametricPreference { get; set; }
        public bool HighPriority { get; set; }

        public string Url => ParametricPreference?.Url;
        public IList<string> FilePaths => ParametricPreference?.FilePaths;

        public bool Execute(IServer server)
        {
            server.RevokeOta(ParametricPreference?.Ota);
            IHorizonEntitlement entitlement;
            // The SAML artifact is copied before any branch can clear sensitive preference data,
            // and the copy is handed to the server just before RequestLaunch.
            var oldSSO = ParametricPreference?.SAMLart?.Copy();
            if (!string.IsNullOrEmpty(ParametricPreference?.TitanVersion))
            {
                // With TitanVersion set, the entitlement is required rather than looked up. It is
                // typed as Application when AppProtocol is present and as Desktop otherwise.
                var type = ParametricPreference?.AppProtocol != null
                    ? HorizonEntitlementType.Application
                    : HorizonEntitlementType.Desktop;
                entitlement = server.RequireEntitlement(
                    Entitlement, ParametricPreference?.DisplayName, type);
            }
            else
            {
                entitlement = server.LookupEntitlement(Entitlement);

                //try to find entitlement with pattern
                if (entitlement == null && CanHandleMultiVMs)
                {
                    entitlement = server.LookupEntitlementwithPattern(Entitlement, @"(^\([^()]+\) )");
                }
            }

            if (entitlement == null)
            {
                // For a URI shadow session, the first miss hands this request to the server,
                // records the name, forces a list refresh and returns true. A miss when the name
                // is already recorded removes the record and fails.
                if (ParametricPreference?.ParametricType is ParametricType.URI 
                    && ParametricPreference?.IsShadowSession == true)
                {
                    if (!server.ContainsShadowSession(Entitlement))
                    {
                        server.RequestEntitlementAction(this);
                        server.AddShadowSession(Entitlement);
                        server.RequestRefreshLaunchItemList(true);
                        return true;
                    }

                    server.RemoveShadowSession(Entitlement);
                }
                    
                ParametricPreference?.ClearSensitiveInfo();
                return false;
            }

            if (serverService.Handoff(server, ParametricPreference))
            {
                ParametricPreference?.ClearSensitiveInfo();
                return true;
            }

            entitlement.SamlArtifact = ParametricPreference?.SAMLart;
            entitlement.LaunchContext = ParametricPreference?.LaunchContext;

            // For a non-application entitlement, an existing session is reused: a non-blank URL
            // goes to its remote context, and the session is switched to without a new launch.
            if (!entitlement.IsApplication)
            {
                var session = server.LookupSession(entitlement.Id);
                if (session != null)
                {
                    if (!string.IsNullOrWhiteSpace(Url))
                    {
                        session.RemoteContext.AddRedirectUrl(Url);
                    }
                    session.SwitchTo();
                    return true;
                }
                if (Url != null) entitlement.AddRedirectUrl(Url);
            }
            else
            {
                if (FilePaths is not null)
                {
                    entitlement.SetFilePathList(FilePaths.ToArray());
                }

                if (Url != null) entitlement.AddRedirectUrl(Url);
                if (!string.IsNullOrWhiteSpace(ParametricPreference?.AppCmdLine))
                {
                    entitlement.SetAppCommandLine(ParametricPreference?.AppCmdLine);
                }
            }

            // Ws1 mode only marks the service as background. Otherwise the client is shown unless
            // LaunchMinimized is true.
            if (server.IsWs1Mode)
            {
                serverService.IsBackground = true;
            }
            else if (ParametricPreference?.LaunchMinimized != true)
            {
                serverService.ShowClient();
            }

            server.SamlArtifact = oldSSO;
            server.RequestLaunch(entitlement, ParametricPreference);
            return true;
        }
    }
}
