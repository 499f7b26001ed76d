/*
 * Runs a print-screen flyout for a remote window view model. On opening, it either captures at
 * once or leaves a monitor list open for the user to choose from. While the flyout is open, it
 * listens to the view model so that clearing IsScreenCaptureFlyoutOpen hides the flyout from code.
 * Closing the flyout unsubscribes.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Horizon.Client.ViewModels.Remote;
using System;
using System.ComponentModel;

namespace Horizon.Client.Controls
{
    public partial class PrintScreenFlyoutControl : UserControl
    {
        /// <summary>
        /// Set only while Flyout_Opened runs, so a nested Opened call made during it returns early.
        /// Every exit path resets it.
        /// </summary>
        private bool isProcessingFlyoutOpen = false;

        public PrintScreenFlyoutControl()
        {
            InitializeComponent();
        }

        internal ImageButton FlyoutButton => PrintScreenFlyoutButton;

        private void Flyout_Opened(object? sender, EventArgs e)
        {
            if (DataContext is not RemoteWindowViewModel vm)
            {
                return;
            }

            if (isProcessingFlyoutOpen)
            {
                return;
            }

            isProcessingFlyoutOpen = true;

            // Removing before adding keeps a single subscription even if Opened fires again
            // without a matching Closed.
            vm.PropertyChanged -= OnViewModelPropertyChanged;
            vm.PropertyChanged += OnViewModelPropertyChanged;

            // Single-monitor sessions skip the list: the flyout is hidden and the capture starts
            // at once.
            if (!vm.IsMultimon)
            {
                (sender as FlyoutBase)?.Hide();
                vm.HandleSingleMonitorCapture();
                isProcessingFlyoutOpen = false;
                return;
            }

            vm.PopulateDisplays();

            // When no displays are found, it falls back to a plain capture.
            if (vm.Displays.Count == 0)
            {
                (sender as FlyoutBase)?.Hide();
                vm.SendScreenCapture();
                isProcessingFlyoutOpen = false;
                return;
            }

            if (vm.Displays.Count == 1)
            {
                (sender as FlyoutBase)?.Hide();
                vm.SelectMonitorFromFlyout(vm.Displays[0]);
                isProcessingFlyoutOpen = false;
                return;
            }

            // With two or more displays the flyout stays open, and the user picks one through
            // MonitorButton_Click.
            isProcessingFlyoutOpen = false;
        }

        private void Flyout_Closed(object? sender, EventArgs e)
        {
            if (DataContext is RemoteWindowViewModel vm)
            {
                vm.PropertyChanged -= OnViewModelPropertyChanged;
            }
        }

        private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(RemoteWindowViewModel.IsScreenCaptureFlyoutOpen))
            {
                if (DataContext is RemoteWindowViewModel vm)
                {
                    // Only a change to false, while the flyout is still open, hides it.
                    if (!vm.IsScreenCaptureFlyoutOpen)
                    {
                        var flyout = PrintScreenFlyoutButton?.Flyout;
                        if (flyout != null && flyout.IsOpen)
                        {
                            flyout.Hide();
                        }
                    }
                }
            }
        }

        private void MonitorButton_Click(object? sender, RoutedEventArgs e)
        {
            // Each monitor button is bound to the MonitorDisplayItem it shows, so the item comes
            // from the button's own DataContext.
            if (sender is Button btn && btn.DataContext is MonitorDisplayItem item)
            {
                if (DataContext is RemoteWindowViewModel vm)
                {
                    vm.SelectMonitorFromFlyout(item);
                }
            }
        }
    }
}
