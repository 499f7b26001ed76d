/*
 * Avalonia user control code-behind whose constructor loads the control's declared layout.
 */
using Avalonia.Controls;

namespace Horizon.Client.Views;

public partial class ClientSettingsView : UserControl
{
    public ClientSettingsView()
    {
        InitializeComponent();
    }
}
