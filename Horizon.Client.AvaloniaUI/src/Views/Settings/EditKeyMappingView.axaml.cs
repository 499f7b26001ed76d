using Avalonia.Controls;
using Avalonia.Interactivity;
using Horizon.Client.ViewModels.Settings;

namespace Horizon.Client.Views.Settings;

public partial class EditKeyMappingView : UserControl
{
    public EditKeyMappingView()
    {
        // Loads the XAML, whose compiled bindings expect an EditKeyMappingViewModel DataContext.
        InitializeComponent();
    }

    // Adds or updates the mapping when the combination validates, then closes the dialog; an
    // invalid combination keeps the dialog open.
    private void OnActionClick(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not EditKeyMappingViewModel viewModel
            || !viewModel.ValidateKeyMapCombination(viewModel.HostKeyCombinationString, viewModel.GuestKeyCombinationString))
        {
            return;
        }

        if (viewModel.Mode == EditKeyMappingViewModel.EditKeyMappingMode.Edit)
        {
            viewModel.UpdateKeyMapping(viewModel.HostKeyCombinationString, viewModel.GuestKeyCombinationString);
        }
        else
        {
            viewModel.ProcessKeyMapping(viewModel.HostKeyCombinationString, viewModel.GuestKeyCombinationString);
        }

        (TopLevel.GetTopLevel(this) as Window)?.Close();
    }
}
