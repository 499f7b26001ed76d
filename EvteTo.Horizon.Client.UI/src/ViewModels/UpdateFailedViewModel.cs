/*
 * Holds the error text shown after a failed update, notifying bindings whenever it changes.
 */
using Prism.Mvvm;

namespace EvteTo.Horizon.Client.UI.ViewModels
{
	internal class UpdateFailedViewModel : BindableBase
    {
        private string errorMessage;

        public string ErrorMessage
        {
            get => errorMessage;
            set => SetProperty(ref errorMessage, value);
        }
    }
}
