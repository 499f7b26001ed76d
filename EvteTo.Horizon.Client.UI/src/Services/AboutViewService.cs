/*
 * Opens the about view in one of two ways: as a non-modal dialog through the dialog service, or by
 * publishing a navigation event through Prism's event aggregator so a subscriber can show it. Both
 * dependencies are set once in the constructor and never reassigned.
 */
using Prism.Events;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.UI.Contracts;

namespace EvteTo.Horizon.Client.UI.Services
{
    /// <summary>
    /// The implementation of <see cref="IAboutViewService"/>.
    /// </summary>
    public class AboutViewService : IAboutViewService
    {
        #region members

        /// <summary>
        /// The instance of <see cref="IDialogServiceEx"/>.
        /// </summary>
        private readonly IDialogServiceEx dialogService;

        /// <summary>
        /// The instance of <see cref="IEventAggregator"/>.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        #endregion

        #region methods
        /// <inheritdoc/>
        public IDialogWindowEx ShowDialog()
        {
            // The returned window goes back to the caller, and this service keeps no reference to
            // it.
            return dialogService.ShowModaless("AboutView", null, null);
        }

        /// <inheritdoc/>
        public void NavigateToPage()
        {
            // The event carries no payload, and publishing does nothing if no subscriber is
            // registered.
            eventAggregator.GetEvent<AboutViewNavigationEvent>().Publish();
        }
        #endregion

        #region constructor
        public AboutViewService(IDialogServiceEx dialogService, IEventAggregator eventAggregator)
        {
            this.dialogService = dialogService;
            this.eventAggregator = eventAggregator;
        }
        #endregion
    }
}
