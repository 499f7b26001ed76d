using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.SDK;
using Microsoft.Extensions.Logging;
using Prism.Events;

namespace Horizon.Client.Models;

public class ApplicationResumptionMonitor : IApplicationResumptionMonitor
{
    private readonly ILogger logger;
    private readonly IEventAggregator eventAggregator;
    private IServer? server;

    public AppResumptionStatus Status => status;
    private AppResumptionStatus status;
    private bool disposed;
    private Queue<IHorizonEntitlement> pendingItems;

    public ApplicationResumptionMonitor(ILogger logger, IEventAggregator eventAggregator, IServer server)
    {
        this.logger = logger;
        this.eventAggregator = eventAggregator;
        this.server = server;
        this.status = AppResumptionStatus.Init;
    }

    /// <summary>
    /// Login success callback, gather application information if neccessarey
    /// </summary>
    public void AuthDone()
    {
        // Resumption is queued when reconnection is set to Always or the user already confirmed
        // it; otherwise it waits in Init for a prompt.
        if (server!.AppReconnectBehavior == ApplicationReconnectBehavior.Always || server.GetStuffBackConfirmed == true)
        {
            SetState(AppResumptionStatus.ToDo);
        }
        else
        {
            SetState(AppResumptionStatus.Init);
        }
    }

    /// <summary>
    /// Server has refreshed all application status
    /// </summary>
    public void StartAppResumption()
    {
        // Make sure no pending app session is in the list
        if (Status == AppResumptionStatus.Init)
        {
            // Leaves the status at Init so no refresh is requested and no resumption happens.
            if (server!.AppReconnectBehavior == ApplicationReconnectBehavior.Never)
            {
                logger.For().Info("Skipping Refresh Launch Items because AppSessionReconnectBehavior is set to Never");
                return;
            }
            server?.RequestRefreshLaunchItemList(true);
            status = AppResumptionStatus.ToDo;
        }
    }

    /// <summary>
    /// New application entitlements has been loaded from the server, prepare to resume
    /// </summary>
    public void EntitlementsLoaded()
    {
        if (Status == AppResumptionStatus.ToDo)
        {
            SetState(AppResumptionStatus.Ready);
            // Only application sessions with remotable assets are queued for relaunch.
            pendingItems = new Queue<IHorizonEntitlement>(
                server!.GetEntitlements().Where(item => item.IsApplicationSession && item.HasRemotableAssests));
            logger.For().Debug($"Ready to resume {pendingItems.Count} application sessions.");
        }
    }

    /// <summary>
    /// Contact Horizon Client UI to enforce Reconnect later option
    /// </summary>
    public void CacnelAppResumption()
    {
        logger.For().Debug("Cancel application resumption, Status will be Done!");
        this.eventAggregator.GetEvent<CancelAppResumptionEvent>().Publish(this.server);

        // The queue is dropped and Done set even when nothing was pending, so later reconnect
        // calls do nothing.
        this.pendingItems?.Clear();
        this.pendingItems = null;
        this.SetState(AppResumptionStatus.Done);
    }

    /// <summary>
    /// Attempt to resume Application in Queue. Return true if application resumption is ongoing. This could be called multiple times until monitor indicates there is no item in the queue.
    /// </summary>
    public bool ReconnectToAppSession()
    {
        // Launches at most one session per call; callers repeat until this returns false.
        if (Status == AppResumptionStatus.Ready)
        {
            if (pendingItems?.Count > 0)
            {
                var item = pendingItems.Dequeue();
                server!.RequestLaunch(item, null);
                logger.For().Debug($"Resume application session {item.Id}");
            }
            else
            {
                logger.For().Debug($"Application resumption is done.");
                pendingItems = null;
                SetState(AppResumptionStatus.Done);
            }
        }

        return this.Status == AppResumptionStatus.ToDo || this.Status == AppResumptionStatus.Ready;
    }

    /// <summary>
    /// Return true if app entitlement has been fetched, but not more than once. Also, AppSessionsReconnectBehavior shuold be set to Ask. This function is called by the Launch Window.
    /// </summary>
    public bool ShouldShowResumptionPrompt()
    {
        // Unattended connections never prompt; the prompt is only considered while still in Init.
        if (this.server?.ServerConnection?.Unattended != true && Status == AppResumptionStatus.Init)
        {
            if (server!.GetEntitlements().Any(item => item.IsApplicationSession && item.HasRemotableAssests))
            {
                return server.AppReconnectBehavior == ApplicationReconnectBehavior.Ask;
            }
        }

        return false;
    }

    public void HideResumptionPrompt()
    {
        SetState(AppResumptionStatus.Done);
    }

    private void SetState(AppResumptionStatus nextStatus)
    {
        logger.For().Debug($"Application resumption state from {this.status} to {nextStatus}");
        this.status = nextStatus;
    }

    public void Dispose()
    {
        Dispose(true);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposed)
        {
            if (disposing)
            {
                pendingItems?.Clear();
                pendingItems = null;
                logger.For().Debug("Application resumption monitor is disposing");
            }
            disposed = true;
        }
    }
}
