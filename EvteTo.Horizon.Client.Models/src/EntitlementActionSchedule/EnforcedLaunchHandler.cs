using Microsoft.Extensions.Logging;
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Models.EntitlementActionSchedule {
    /// <summary>
    /// Enforced launch handler.
    /// </summary>
    public abstract class EnforcedLaunchHandler {
        /// <summary>
        /// Start a Launch anyway
        /// </summary>
        public bool IsDone { get; set; }

        /// <summary>
        /// Logger.
        /// </summary>
        protected readonly ILogger logger;

        /// <summary>
        /// Server
        /// </summary>
        protected readonly IServer server;

        /// <summary>
        /// Server service.
        /// </summary>
        protected readonly IServerService serverService;

        /// <summary>
        /// EnforcedLaunchHandler constructor.
        /// </summary>
        public EnforcedLaunchHandler(ILogger logger, IServer server, IServerService serverService) {
            this.logger = logger;
            this.server = server;
            this.serverService = serverService;
        }

        /// <summary>
        /// Execution.
        /// </summary>
        public bool Execute() {
            // Prepare always runs before Handle, so every call re-reads current server and policy
            // state before deciding; subclasses rely on that to set or clear their request.
            Prepare();
            return Handle();
        }

        /// <summary>
        /// cancel
        /// </summary>
        /// <param name="isReAuthentication"></param>
        public virtual void Cancel(bool isReAuthentication = false) {
            // Marking done is the only thing a plain cancel does; the scheduler then drops
            // handlers that are done.
            IsDone = true;
        }

        /// <summary>
        /// Prepare
        /// </summary>
        protected abstract void Prepare();

        /// <summary>
        /// Handle
        /// </summary>
        protected abstract bool Handle();
    }
}
