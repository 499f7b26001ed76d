/*
 * Code-behind for SSLSettingView; the constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace EvteTo.Horizon.Client.UI.Views.Settings;

public partial class SSLSettingView : UserControl
{
    public SSLSettingView()
    {
        InitializeComponent();
    }
}
