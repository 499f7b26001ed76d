/*
 * Uninstalls through the server service when the options ask for it and then reports success;
 * otherwise it does nothing and returns no exit code.
 */
using EvteTo.Horizon.Client.Contracts;

namespace EvteTo.Horizon.Client.Parametric.Handlers
{
    internal class UninstallHandler : ParametricHandler<ParametricPreference>
    {
        private IServerService serverService;

        public UninstallHandler(IServerService serverService)
        {
            this.serverService = serverService;
        }

        private protected override ExitCode? Handle(ParametricPreference options)
        {
            // A null Uninstall flag counts as false, so only an explicit true reaches the
            // uninstall call.
            if (!(options.Uninstall ?? false))
            {
                return null;
            }

            serverService.Uninstall();
            return ExitCode.Success;
        }
    }
}
