/*
 * Code-behind for a settings user control that only loads its markup layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views.Settings;

public partial class SessionUsbSettingView : UserControl
{
    /// <summary>
    /// InitializeComponent builds the controls declared in the paired markup.
    /// </summary>
    public SessionUsbSettingView() { InitializeComponent(); }
}
