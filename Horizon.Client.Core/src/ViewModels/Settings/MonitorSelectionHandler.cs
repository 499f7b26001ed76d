/*
 * Keeps a collection of monitor view models in step with the saved monitor selection and checks
 * each user toggle against the monitor service's rules. The owner supplies getters and setters for
 * the collection, the error text and the error flag, plus a callback that persists a valid
 * selection, so the handler holds no selection data itself. UpdateMonitors rebuilds the collection
 * from all monitors and subscribes to each item. OnMonitorViewModelPropertyChanged then validates
 * each Selected change and either applies it or posts a revert to the UI thread. Two flags stop
 * validation from running while the handler changes Selected itself.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Avalonia.Threading;
using Horizon.Client.Contracts;
using Horizon.Client.Extensions;
using Microsoft.Extensions.Logging;

namespace Horizon.Client.ViewModels.Settings
{
    internal sealed class MonitorSelectionHandler
    {
        private readonly IMonitorService monitorService;
        private readonly ILogger logger;
        /// <summary>
        /// Returns the monitor indices saved as selected; it is read again on every UpdateMonitors
        /// call.
        /// </summary>
        private readonly Func<IEnumerable<int>> getPersistedSelection;
        private readonly Func<ObservableCollection<MonitorViewModel>?> getMonitorViewModels;
        private readonly Action<ObservableCollection<MonitorViewModel>?> setMonitorViewModels;
        private readonly Action<string?> setMonitorSelectionErrorMessage;
        private readonly Action<bool> setHasMonitorSelectionError;
        /// <summary>
        /// Called only after a Selected change passes validation; it receives no arguments, so it
        /// must read the new selection from the collection itself.
        /// </summary>
        private readonly Action applySelection;

        /// <summary>
        /// True while a posted revert flips Selected back, so the change event that flip raises is
        /// not validated again.
        /// </summary>
        private bool isRevertingSelection;
        /// <summary>
        /// True while UpdateMonitors assigns the collection and corrects selection, so those
        /// changes are neither validated nor applied.
        /// </summary>
        private bool isUpdatingMonitors;

        public MonitorSelectionHandler(
            IMonitorService monitorService,
            ILogger logger,
            Func<IEnumerable<int>> getPersistedSelection,
            Func<ObservableCollection<MonitorViewModel>?> getMonitorViewModels,
            Action<ObservableCollection<MonitorViewModel>?> setMonitorViewModels,
            Action<string?> setMonitorSelectionErrorMessage,
            Action<bool> setHasMonitorSelectionError,
            Action applySelection)
        {
            this.monitorService = monitorService;
            this.logger = logger;
            this.getPersistedSelection = getPersistedSelection;
            this.getMonitorViewModels = getMonitorViewModels;
            this.setMonitorViewModels = setMonitorViewModels;
            this.setMonitorSelectionErrorMessage = setMonitorSelectionErrorMessage;
            this.setHasMonitorSelectionError = setHasMonitorSelectionError;
            this.applySelection = applySelection;
        }

        /// <summary>
        /// Only Selected changes are acted on. If the sender is not a MonitorViewModel, an invalid
        /// selection is still reported through the error setters but is not reverted.
        /// </summary>
        public void OnMonitorViewModelPropertyChanged(object? sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName != nameof(MonitorViewModel.Selected))
            {
                logger.For().Debug("[ScreenPicker] Ignoring property change: {property}", args.PropertyName);
                return;
            }

            if (isRevertingSelection)
            {
                logger.For().Debug("[ScreenPicker] Ignoring change during revert");
                return;
            }

            // Ignore changes from UpdateMonitors itself
            if (isUpdatingMonitors)
            {
                logger.For().Debug("[ScreenPicker] Ignoring change during UpdateMonitors");
                return;
            }

            logger.For().Debug("[ScreenPicker] Selected state changed, validating selection");

            // Validate monitor selection requirements
            if (!ValidateMonitorSelection(out string? errorMessage))
            {
                // Invalid selection - revert to previous state
                if (sender is MonitorViewModel monitorVm)
                {
                    logger.For().Warn("Monitor selection validation failed: {error}. Reverting monitor {index} selection. Current Selected={current}", errorMessage ?? string.Empty, monitorVm.Index, monitorVm.Selected);
                    // The revert is posted, so it runs after the current change notification has
                    // finished. For example, if unchecking monitor 2 made the selection invalid,
                    // monitor 2 is checked again when the posted action runs. No new validation
                    // follows, so the error message set by the failed check stays in place.
                    Dispatcher.UIThread.Post(() =>
                    {
                        try
                        {
                            isRevertingSelection = true;
                            monitorVm.Selected = !monitorVm.Selected;
                        }
                        finally
                        {
                            isRevertingSelection = false;
                        }
                    });
                }
            }
            else
            {
                // Valid selection - immediately persist to localPreferences
                logger.For().Debug("[ScreenPicker] Selection validated, applying selection");
                applySelection();
            }
        }

        /// <summary>
        /// Old items are unsubscribed first, so view models that are being discarded no longer call
        /// back into this handler.
        /// </summary>
        public void UpdateMonitors()
        {
            logger.For().Debug("[ScreenPicker] UpdateMonitors started");

            // Unsubscribe from existing view models
            ObservableCollection<MonitorViewModel>? monitorViewModels = getMonitorViewModels();
            if (monitorViewModels != null)
            {
                foreach (MonitorViewModel monitorVm in monitorViewModels)
                {
                    monitorVm.PropertyChanged -= OnMonitorViewModelPropertyChanged;
                }
            }

            // Get fresh saved monitor selection indices
            HashSet<int> selectedIndices = getPersistedSelection().ToHashSet();

            // Create fresh view models with correct selection
            ObservableCollection<MonitorViewModel> viewModels = new ObservableCollection<MonitorViewModel>();
            foreach (IMonitor monitor in monitorService.AllMonitors)
            {
                // A saved index with no matching monitor is ignored. For example, saved {1, 3}
                // with monitors 0, 1 and 2 selects only monitor 1.
                bool isSelected = selectedIndices.Contains(monitor.Index);
                MonitorViewModel monitorViewModel = new MonitorViewModel(monitor, isSelected);
                viewModels.Add(monitorViewModel);
            }

            // Set the new collection (this triggers UI rebinding)
            try
            {
                isUpdatingMonitors = true;
                // The flag is set before assignment because the setter may raise notifications
                // that reach this handler.
                setMonitorViewModels(viewModels);

                // Ensure selection state is correct (refresh work should not prompt the user).
                ObservableCollection<MonitorViewModel>? assignedMonitors = getMonitorViewModels();
                if (assignedMonitors == null)
                {
                    logger.For().Warn("[ScreenPicker] MonitorViewModels collection is null after assignment");
                    // The finally block still clears the flag, but no item gets subscribed and the
                    // closing logs are skipped.
                    return;
                }

                // The collection read back may not be the one just built, so each item's Selected
                // is forced to match the saved indices. Each item is subscribed only after its
                // correction, so the correction does not trigger validation.
                foreach (MonitorViewModel monitorVm in assignedMonitors)
                {
                    bool shouldBeSelected = selectedIndices.Contains(monitorVm.Index);

                    if (monitorVm.Selected != shouldBeSelected)
                    {
                        logger.For().Warn("Correcting monitor {index}: Selected was {current}, setting to {correct}", monitorVm.Index, monitorVm.Selected, shouldBeSelected);
                        monitorVm.Selected = shouldBeSelected;
                    }

                    monitorVm.PropertyChanged += OnMonitorViewModelPropertyChanged;
                }
            }
            finally
            {
                isUpdatingMonitors = false;
            }

            List<MonitorViewModel> selectedMonitors = getMonitorViewModels()?.Where(m => m.Selected).ToList() ?? new List<MonitorViewModel>();
            logger.For().Info("[ScreenPicker] Selected monitors: {monitors}", string.Join(", ", selectedMonitors.Select(m => m.Index)));
            logger.For().Debug("[ScreenPicker] UpdateMonitors completed");
        }

        /// <summary>
        /// Updates the error message and error flag only; it never reverts or applies a selection.
        /// </summary>
        public void ValidateMonitorSelection()
        {
            _ = ValidateMonitorSelection(out string? message);
        }

        private bool ValidateMonitorSelection(out string? errorMessage)
        {
            ObservableCollection<MonitorViewModel>? monitorViewModels = getMonitorViewModels();
            if (monitorViewModels == null)
            {
                logger.For().Debug("[ScreenPicker] ValidateMonitorSelection skipped: no monitor view models");
                // With no collection the selection counts as valid, and any earlier error is
                // cleared.
                errorMessage = null;
                setMonitorSelectionErrorMessage(errorMessage);
                setHasMonitorSelectionError(false);
                return true;
            }

            List<int> selectedIndices = monitorViewModels.Where(m => m.Selected).Select(m => m.Index).ToList();
            // Validity and message come from the monitor service alone. The message is stored even
            // when the selection is valid, so the UI shows whatever the service returns.
            bool isValid = monitorService.IsValidateMonitors(selectedIndices, out errorMessage);

            setMonitorSelectionErrorMessage(errorMessage);
            setHasMonitorSelectionError(!isValid);

            if (!isValid)
            {
                logger.For().Warn("[ScreenPicker] Monitor selection invalid: {error}", errorMessage ?? string.Empty);
            }

            return isValid;
        }
    }
}
