/*
 * Avalonia user control whose constructor only builds its XAML-declared content through
 * InitializeComponent.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class HorizonShortcutsKeyMappingView : UserControl
{
    public HorizonShortcutsKeyMappingView()
    {
        InitializeComponent();
    }
}
