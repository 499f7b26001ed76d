/*
 * Code-behind for ApplicationSettingView; the constructor only loads the XAML-defined content.
 */
using System.Windows.Controls;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views.Settings;

public partial class ApplicationSettingView : UserControl
{
    public ApplicationSettingView()
    {
        InitializeComponent();
    }
}
