/*
 * View model for the dialog shown after a PIN has been set. It takes the service and message from
 * the dialog parameters when it opens, and Done ends the pending FIDO2 operation before requesting
 * that the dialog close.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.ViewModels.Authentications;

public partial class Fido2SetPinSuccessViewModel : ViewModelBase, IDialogAware
{
    IHorizonFido2Message fido2Message;
    IFido2MessageService fido2Service;

    [ObservableProperty]
    private string buttonText;

    [RelayCommand]
    public void Done()
    {
        // Uses the fields set in OnDialogOpened, so Done must not run before the dialog opens.
        fido2Service.CancelFido2Operation(fido2Message);
        RequestClose?.Invoke(DialogResult.None);
    }

    #region IDialog Aware

    public event Action<DialogResult> RequestClose;

    public bool CanCloseDialog()
    {
        return true;
    }

    public void OnDialogClosed(DialogResult result)
    {

    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        this.fido2Service = parameters.GetValue<IFido2MessageService>("Fido2MessageService");
        this.fido2Message = parameters.GetValue<IHorizonFido2Message>("Fido2Message");
        // The label is fixed each time the dialog opens.
        this.ButtonText = Resources.Fido2Done_Text;
    }

    #endregion
}
