/*
 * Code-behind for a ModernWpf content dialog that loads its XAML and hides itself when the
 * Close_Click handler fires.
 */
using System.Windows;
using ModernWpf.Controls;

namespace EvteTo.Horizon.Client.UI.Views.Settings;

public partial class UsbCustomAutoConnectDialog : ContentDialog
{
    public UsbCustomAutoConnectDialog()
    {
        InitializeComponent();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Hide();
    }
}
