/*
 * Avalonia code-behind for a user control that only loads its markup layout.
 */
using Avalonia.Controls;
using Horizon.Client.Assets;
using Horizon.Client.Markups;

namespace Horizon.Client.Views.Settings;

public partial class PrivacySettingView : UserControl
{
    public PrivacySettingView()
    {
        // Loads the paired markup, so named controls exist only after this call.
        InitializeComponent();
    }
}
