/*
 * Starts the server service's uninstall when the Uninstall option is true and then returns true to
 * mark the request as handled; a null or false option returns false.
 */
using Horizon.Client.Contracts;
using Horizon.Client.Parametrics.Options;

namespace Horizon.Client.Parametrics.Handlers;

internal class UninstallHandler : IParametricHandler
{
    IServerService serverService;

    public UninstallHandler(IServerService serverService)
    {
        this.serverService = serverService;
    }

    public bool Handle(ParametricRequest request, ParametricOption options)
    {
        if (options.Uninstall != true)
        {
            return false;
        }

        serverService.Uninstall();
        return true;
    }
}
