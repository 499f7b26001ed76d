using Avalonia.Controls;
using Horizon.Client.ViewModels;

namespace Horizon.Client.Views;

/// <summary>
/// The shell: the client's main window, holding the main view.
/// </summary>
public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();
        DataContext = ContainerLocator.Current.Resolve<MainWindowViewModel>();
    }
}
