using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Infra;

namespace EvteTo.Horizon.Client.Models
{
    public class ApplicationResumptionMonitor : IApplicationResumptionMonitor
    {
        private readonly ILogger logger;
        private readonly IEventAggregator eventAggregator;
        private IServer server;
        private AppResumptionStatus status;
        private bool disposed;
        /// <summary>
        /// Filled only by EntitlementsLoaded; it is null before that and again after completion,
        /// cancellation or disposal.
        /// </summary>
        private Queue<IEntitlement> pendingItems;

        public AppResumptionStatus Status => status;

        public ApplicationResumptionMonitor(ILogger logger, IEventAggregator eventAggregator, IServer server)
        {
            this.logger = logger;
            this.eventAggregator = eventAggregator;
            this.server = server;
            this.status = AppResumptionStatus.Init;
        }

        public void AuthDone()
        {
            if (server.AppReconnectBehavior == ApplicationReconnectBehavior.AllApplications ||
                server.GetStuffBackConfirmed)
            {
                SetState(AppResumptionStatus.ToDo);
            }
            else
            {
                SetState(AppResumptionStatus.Init);
            }
        }

        /// <summary>
        /// Does nothing unless in Init. With the Never behavior the state stays Init, so a later
        /// call checks the behavior again.
        /// </summary>
        public void StartAppResumption()
        {
            if (Status == AppResumptionStatus.Init)
            {
                if (server.AppReconnectBehavior == ApplicationReconnectBehavior.Never)
                {
                    logger.For().Info("Skipping Refresh Launch Items because AppSessionReconnectBehavior is set to Never");
                    return;
                }

                // Call refresh launch items to enumerate application sessions.
                server?.RequestRefreshLaunchItemList(true);
                // Assigned directly rather than through SetState, so this transition is not
                // logged.
                this.status = AppResumptionStatus.ToDo;
            }
        }

        public void EntitlementsLoaded()
        {
            if (Status == AppResumptionStatus.ToDo)
            {
                SetState(AppResumptionStatus.Ready);

                this.pendingItems = new Queue<IEntitlement>(
                    server.GetEntitlements().Where(item => item.IsApplicationSession && item.HasRemotableAssests));
                logger.For().Debug($"Ready to resume {pendingItems.Count} application sessions.");
            }
        }

        public void CacnelAppResumption()
        {
            logger.For().Debug("Cancel application resumption, Status will be Done!");

            // notify system modules that the application resumption was cancelled.
            eventAggregator.GetEvent<CancelAppResumptionEvent>().Publish(server);

            this.pendingItems?.Clear();
            this.pendingItems = null;
            SetState(AppResumptionStatus.Done);
        }

        /// <summary>
        /// Launches at most one session per call and returns true while work may remain. Example
        /// with two queued items: the first and second calls each launch one and return true, and
        /// the third finds the queue empty, sets Done and returns false. A null queue also counts
        /// as empty, since null &gt; 0 is false.
        /// </summary>
        public bool ReconnectToAppSession()
        {
            if (Status == AppResumptionStatus.Ready)
            {
                // Pop one item from the pending queue and connect to it and loop;
                if (pendingItems?.Count > 0)
                {
                    var item = pendingItems.Dequeue();
                    server.RequestLaunch(item);
                    logger.For().Debug($"Resume application session {item.Id}");
                }
                else
                {
                    logger.For().Debug($"Application resumption is done.");
                    this.pendingItems = null;
                    SetState(AppResumptionStatus.Done);
                }
            }

            return Status == AppResumptionStatus.ToDo || Status == AppResumptionStatus.Ready;
        }

        public bool ShouldShowResumptionPrompt()
        {
            // A null server or connection counts as not unattended. The result is true only in
            // Init, with at least one application session that has remotable assets, and when the
            // behavior is PromptToReconnect.
            if (server?.ServerConnection?.Unattended != true && Status == AppResumptionStatus.Init)
            {
                var entitlements = server.GetEntitlements();

                // Ask user question if show prompt if there are apps and a session can be enumerated
                if (entitlements.Any(item => item.IsApplicationSession && item.HasRemotableAssests))
                {
                    return server.AppReconnectBehavior == ApplicationReconnectBehavior.PromptToReconnect;
                }
            }

            return false;
        }

        private void SetState(AppResumptionStatus nextStatus)
        {
            logger.For().Debug($"Application resumption state from {status} to {nextStatus}");
            status = nextStatus;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The disposed flag makes repeated calls do nothing; disposal drops the queue but leaves
        /// Status as it was.
        /// </summary>
        protected virtual void Dispose(bool disposing)
{
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                this.pendingItems?.Clear();
                this.pendingItems = null;

                logger.For().Debug($"Application resumption monitor is disposing");
            }

            disposed = true;
        }
    }
}
