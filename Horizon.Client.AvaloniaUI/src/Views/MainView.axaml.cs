using Avalonia.Controls;
using Horizon.Client.ViewModels;

namespace Horizon.Client.Views;

/// <summary>
/// Holds the main region; once loaded it asks its view model to fill the region.
/// </summary>
public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
        var viewModel = ContainerLocator.Current.Resolve<MainViewModel>();
        DataContext = viewModel;
        Loaded += (_, _) => viewModel.LoadCommand.Execute(null);
    }
}
