/*
 * Avalonia user control whose content is defined entirely by its markup.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class MouseKeyMappingView : UserControl
{
    public MouseKeyMappingView()
    {
        // Loads the paired markup into this control.
        InitializeComponent();
    }
}
