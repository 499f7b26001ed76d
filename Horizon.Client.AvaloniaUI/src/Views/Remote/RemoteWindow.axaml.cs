using Avalonia.Controls;

namespace Horizon.Client.Views.Remote;

/// <summary>
/// The window of a remote session: its command bar, the area the engine draws into, and the
/// overlay and prompts shown over it.
/// </summary>
public partial class RemoteWindow : Window
{
    public RemoteWindow()
    {
        InitializeComponent();
    }
}
