/*
 * Empty view model for the main window; it adds nothing to ViewModelBase.
 */
namespace Horizon.Client.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        public MainWindowViewModel()
        {
        }
    }
}
