/*
 * Dialog that lets the user pick one of several FIDO2 credentials offered in a message, and
 * reports the choice by position. Opening reads the message service and message from dialog
 * parameters, then rebuilds the list from the message's credential names. Selecting submits the
 * chosen item's index. Cancel clears the selection, cancels the operation and closes the dialog.
 */
using System;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using Prism.Services.Dialogs;
using Horizon.Client.Assets;
using IDialogAware = Horizon.Client.UI.IDialogAware;
using DialogResult = Horizon.Client.UI.DialogResult;

namespace Horizon.Client.ViewModels.Authentications
{
	public partial class Fido2SelectCredentialViewModel : ViewModelBase, IDialogAware
	{
		IHorizonFido2Message fido2Message;
		IFido2MessageService fido2Service;

		[ObservableProperty]
		string promptTitle = string.Empty;

		[ObservableProperty]
		string promptText = string.Empty;

		[ObservableProperty]
		ObservableCollection<CredentialItem> credentials = new ObservableCollection<CredentialItem>();

		[ObservableProperty]
		[NotifyCanExecuteChangedFor(nameof(SelectCredentialCommand))]
		CredentialItem selectedCredential;

		/// <summary>
		/// List entry that pairs a credential's display name with its position in the message's
		/// credential list.
		/// </summary>
		public class CredentialItem
		{
			public int Index { get; set; }
			public string DisplayName { get; set; } = string.Empty;
		}

		/// <summary>
		/// Disabled until an item is selected; the null check in the body repeats that guard.
		/// </summary>
		[RelayCommand(CanExecute = nameof(CanSelectCredential))]
		public void SelectCredential()
		{
			if (SelectedCredential != null)
			{
				fido2Service.SubmitCredentialSelection(fido2Message, SelectedCredential.Index);
			}
		}

		public bool CanSelectCredential()
		{
			return SelectedCredential != null;
		}

		[RelayCommand]
		public void Cancel()
		{
			SelectedCredential = null;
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
			InitializeDataContext();
		}

		private void InitializeDataContext()
		{
			PromptTitle = Resources.Fido2SelectCredential_Title;
			PromptText = string.Format(Resources.Fido2SelectCredential_Text, fido2Message.RpIdentifier ?? string.Empty);

			// The collection is replaced rather than cleared, so reopening never keeps items from
			// an earlier message.
			Credentials = new ObservableCollection<CredentialItem>();
			int index = 0;
			// Indexes follow the message's order: names "a" and "b" become items 0 and 1, and
			// picking "b" submits 1.
			foreach (string cred in fido2Message.Credentials)
			{
				Credentials.Add(new CredentialItem
				{
					Index = index++,
					DisplayName = cred
				});
			}
		}

		public event Action<DialogResult> RequestClose;
	}
}
