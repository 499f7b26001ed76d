/*
 * Dialog shown while a FIDO2 operation needs the user to act on a security key, or to report a
 * key, registration or authentication failure. Opening reads the message service and message from
 * dialog parameters. It then maps the message's request type string to a title, a text, a button
 * label and an error-icon flag. The only command cancels the operation through the service and
 * closes the dialog, so the same button acts as Cancel for prompts and OK for failures.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Services.Dialogs;
using IDialogAware = Horizon.Client.UI.IDialogAware;
using DialogResult = Horizon.Client.UI.DialogResult;

namespace Horizon.Client.ViewModels.Authentications
{
	public partial class Fido2OperateSecurityKeyViewModel : ViewModelBase, IDialogAware
	{
		IHorizonFido2Message fido2Message;
		IFido2MessageService fido2Service;

		[ObservableProperty]
		bool showErrorIcon;

		[ObservableProperty]
		string promptTitle;

		[ObservableProperty]
		string promptText;

		[ObservableProperty]
		string buttonText;

		[RelayCommand]
		public void Cancel()
		{
			fido2Service.CancelFido2Operation(fido2Message);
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
			fido2Message = parameters.GetValue<IHorizonFido2Message>("Fido2Message");
			InitializeDataContext(fido2Message.RequestType);
		}

		private void InitializeDataContext(string fido2RequestType)
		{
			// The string must match one of the RequestType names, and this overload is
			// case-sensitive. A string that does not parse closes the dialog at once with no
			// result.
			if (!Enum.TryParse(fido2RequestType, out RequestType requestType))
			{
				RequestClose?.Invoke(DialogResult.None);
				return;
			}
			switch (requestType)
			{
				// Prompt cases show no icon and a Cancel button; failure cases show the error icon
				// and an OK button.
				case RequestType.Fido2MakeCredential:
					ShowErrorIcon = false;
					ButtonText = Resources.Cancel_Text;
					PromptTitle = Resources.Fido2SetupSecurityKey_Title;
					// A missing relying-party id or user name is formatted as empty text rather
					// than null.
					PromptText = string.Format(Resources.Fido2SetupSecurityKey_Text, fido2Message.RpIdentifier ?? string.Empty, fido2Message.UserName ?? string.Empty);
					break;
				case RequestType.Fido2GetAssertion:
					ShowErrorIcon = false;
					ButtonText = Resources.Cancel_Text;
					PromptTitle = Resources.Fido2UseSecurityKey_Title;
					PromptText = string.Format(Resources.Fido2UseSecurityKey_Text, (fido2Message.RpIdentifier ?? string.Empty));
					break;
				case RequestType.Fido2DeviceNeedReinsert:
					ShowErrorIcon = true;
					ButtonText = Resources.OK_Text;
					PromptTitle = Resources.Fido2DevBlocked_Title;
					PromptText = Resources.Fido2DevBlocked_Text;
					break;
				case RequestType.Fido2DeviceNeedReset:
					ShowErrorIcon = true;
					ButtonText = Resources.OK_Text;
					PromptTitle = Resources.Fido2DevLocked_Title;
					PromptText = Resources.Fido2DevLocked_Text;
					break;
				case RequestType.Fido2UserRegFailed:
					ShowErrorIcon = true;
					ButtonText = Resources.OK_Text;
					PromptTitle = Resources.Fido2UserRegFailed_Title;
					PromptText = Resources.Fido2UserRegFailed_Text;
					break;
				case RequestType.Fido2UserAuthFailed:
					ShowErrorIcon = true;
					ButtonText = Resources.OK_Text;
					PromptTitle = Resources.Fido2UserAuthFailed_Title;
					PromptText = Resources.Fido2UserAuthFailed_Text;
					break;
				case RequestType.Fido2DeviceNeedInsert:
					ShowErrorIcon = false;
					ButtonText = Resources.Cancel_Text;
					PromptTitle = Resources.Fido2DeviceNeedInsert_Title;
					PromptText = string.Format(Resources.Fido2DeviceNeedInsert_Text, (fido2Message.RpIdentifier ?? string.Empty));
					break;
				// A parsed value outside the listed cases leaves every display property as it was.
				default:
					break;
			}
		}

		/// <summary>
		/// The member names double as the accepted request type strings.
		/// </summary>
		enum RequestType
		{
			Fido2MakeCredential,
			Fido2GetAssertion,
			Fido2DeviceNeedReinsert,
			Fido2DeviceNeedReset,
			Fido2UserRegFailed,
			Fido2UserAuthFailed,
			Fido2DeviceNeedInsert,
		}
		public event Action<DialogResult> RequestClose;
	}
}
