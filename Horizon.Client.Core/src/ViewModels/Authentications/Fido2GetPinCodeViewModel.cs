/*
 * Dialog that collects a FIDO2 security-key PIN and sends it, with its message, to the message
 * service given at open time. Opening reads the service and message from dialog parameters and
 * shows an error if the previous PIN was wrong. Cancel clears the PIN, cancels the operation and
 * closes the dialog.
 */
using System;
using System.Security;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Services.Dialogs;
using Horizon.Client.Contracts;
using IDialogAware = Horizon.Client.UI.IDialogAware;
using DialogResult = Horizon.Client.UI.DialogResult;

namespace Horizon.Client.ViewModels.Authentications
{
	public partial class Fido2GetPinCodeViewModel : ViewModelBase, IDialogAware
	{
		IFido2MessageService fido2Service;
		[ObservableProperty]
		IHorizonFido2Message fido2Message;

		/// <summary>
		/// Each change re-evaluates whether the submit command can run.
		/// </summary>
		[ObservableProperty]
		[NotifyCanExecuteChangedFor(nameof(SubmitPinCodeCommand))]
		SecureString pinCode;

		[ObservableProperty]
		IAntiKeyLoggerService antiKeyLoggerService;

		[ObservableProperty]
		string[] pinCodeErrors;

		[ObservableProperty]
		string error;

		[RelayCommand(CanExecute = nameof(CanSubmit))]
		public void SubmitPinCode()
		{
			fido2Service.SubmitPinCode(Fido2Message, PinCode);
		}

		public bool CanSubmit()
		{
			// A null PIN makes the comparison false, so submit stays disabled. A PIN of 3
			// characters stays disabled, and one of 4 or more is enabled.
			return PinCode?.Length >= 4;
		}

		[RelayCommand]
		public void Cancel()
		{
			// Clears the entered PIN before the operation is cancelled.
			PinCode = null;
			fido2Service.CancelFido2Operation(Fido2Message);
			RequestClose?.Invoke(DialogResult.None);
		}

		public bool CanCloseDialog()
		{
			return true;
		}

		public void OnDialogClosed(DialogResult result)
		{
		}

		public void OnDialogOpened(IDialogParameters parameters)
		{
			fido2Service = parameters.GetValue<IFido2MessageService>("Fido2MessageService");
			Fido2Message = parameters.GetValue<IHorizonFido2Message>("Fido2Message");

			if (Fido2Message.LastPinWrong)
			{
				Error = Resources.Fido2IncorrectPin_Text;
				PinCodeErrors = new string[] { Error };
			}
		}

		public event Action<DialogResult> RequestClose;
	}
}
