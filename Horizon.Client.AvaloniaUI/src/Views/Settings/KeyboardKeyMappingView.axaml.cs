/*
 * Keeps the restore-defaults button at the left of the button row and pushes the trailing buttons
 * to the right edge by turning the leftover panel width into their left margin on every layout
 * pass, and hands double-tapped mapping rows to the view model for editing.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Horizon.Client.ViewModels.Settings;
using Horizon.Client.Models;

namespace Horizon.Client.Views.Settings;

public partial class KeyboardKeyMappingView : UserControl
{
    public KeyboardKeyMappingView()
    {
        InitializeComponent();

        ButtonsPanel.LayoutUpdated += OnButtonsPanelLayoutUpdated;
    }

    private void OnButtonsPanelLayoutUpdated(object? sender, EventArgs e)
    {
        var panelWidth = ButtonsPanel.Bounds.Width;
        // Skips passes before the panel has a width.
        if (panelWidth <= 0) return;

        var margin     = TrailingButtons.Margin.Left;
        var leftWidth  = RestoreDefaultsButton.DesiredSize.Width;
        // The desired width includes the current margin, so it is subtracted: panel 600, left 120,
        // trailing 300 with margin 100 gives 200 and a gap of 280.
        var rightWidth = TrailingButtons.DesiredSize.Width - margin;
        var gap        = Math.Max(0, panelWidth - leftWidth - rightWidth);

        // Setting the margin causes another layout pass, so it is set only when it moves by more
        // than half a pixel.
        if (Math.Abs(gap - margin) > 0.5)
            TrailingButtons.Margin = new Thickness(gap, 0, 0, 0);
    }

    // Double-tapping a row edits that key mapping.
    private async void OnKeyboardMappingRowDoubleTapped(object? sender, TappedEventArgs e)
    {
        if (sender is Grid row
            && row.DataContext is KeyMapping keyMapping
            && DataContext is KeyboardKeyMappingViewModel viewModel)
        {
            await viewModel.EditKeyMappingAsync(keyMapping);
        }
    }
}
