/*
 * Base for launch handlers. Execute always runs Prepare and then Handle, and returns Handle's
 * result. Cancel marks the handler done. Subclasses set IsDone themselves when their work runs
 * out.
 */
namespace Horizon.Client.Models.EntitlementActionSchedule;

using Horizon.Client.Contracts;
using Microsoft.Extensions.Logging;

public abstract class EnforcedLaunchHandler(
    ILogger logger,
    IServer server,
    IServerService serverService)
{
    protected readonly ILogger logger = logger;
    protected readonly IServer server = server;
    protected readonly IServerService serverService = serverService;

    protected abstract void Prepare();
    protected abstract bool Handle();

    public bool IsDone { get; set; }

    public bool Execute()
    {
        Prepare();
        return Handle();
    }

    public virtual void Cancel(bool isReAuthentication = false)
    {
        IsDone = true;
    }
}
