using Avalonia.Controls;

namespace Horizon.Client.Views;

/// <summary>
/// Interaction logic for ResumingFromWakeUpWarningView.axaml
/// </summary>
public partial class ResumingFromWakeUpWarningView : UserControl
{
    public ResumingFromWakeUpWarningView()
    {
        // Loads the markup, whose compiled bindings expect a ResumingFromWakeUpWarningViewModel
        // DataContext.
        InitializeComponent();
    }
}
