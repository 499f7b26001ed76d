/*
 * View model for a dialog that collects a new FIDO2 PIN twice, validates the entries and hands
 * them to the FIDO2 message service. OnDialogOpened supplies the service and message from the
 * dialog parameters, and this must happen before any command runs, because submit, cancel and
 * close all call that service. The two PIN properties decide when the submit command is enabled
 * and when the mismatch icon shows, and editing either one clears that field's marker and raises
 * or clears the over-length error. Submit forwards matching PINs, Cancel forwards two empty PINs,
 * and Close cancels the operation; Cancel and Close also clear both PINs and request that the
 * dialog close.
 */
using CommunityToolkit.Mvvm.Input;
using Horizon.Client.Assets;
using Horizon.Client.Contracts;
using Horizon.Client.Remote.Services;
using Horizon.Client.SDK;
using Horizon.Client.UI;
using System;
using System.Runtime.InteropServices;
using CommunityToolkit.Mvvm.ComponentModel;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;
using System.Security;

namespace Horizon.Client.ViewModels.Authentications;

public partial class Fido2SetPinCodeViewModel : ViewModelBase, IDialogAware
{
    /// <summary>
    /// Assigned only in OnDialogOpened, so it is null until the dialog has opened.
    /// </summary>
    private IFido2MessageService fido2Service;
    /// <summary>
    /// Records whether Error holds the over-length message, so an in-range edit clears only that
    /// message and leaves a mismatch message in place.
    /// </summary>
    private bool isLengthError;

    [ObservableProperty]
    private IHorizonFido2Message fido2Message;

    /// <summary>
    /// Every change re-evaluates whether SubmitSetPinCommand can execute and raises
    /// ShowMismatchIcon.
    /// </summary>
    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitSetPinCommand)), NotifyPropertyChangedFor(nameof(ShowMismatchIcon))]
    private SecureString pinCode;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitSetPinCommand)), NotifyPropertyChangedFor(nameof(ShowMismatchIcon))]
    private SecureString confirmPinCode;

    [ObservableProperty]
    private IAntiKeyLoggerService antiKeyLoggerService;

    /// <summary>
    /// With the defaults, CanSubmit accepts lengths 4 to 63 inclusive, and a 64th character
    /// triggers the length error.
    /// </summary>
    [ObservableProperty]
    private int minPinLength = 4;

    [ObservableProperty]
    private int maxPinLength = 63;

    /// <summary>
    /// A single empty-string entry marks the field as invalid without showing text of its own; null
    /// removes the marker.
    /// </summary>
    [ObservableProperty]
    private string[] pinCodeErrors;

    [ObservableProperty]
    private string[] confirmPinCodeErrors;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(SubmitButtonText))]
    private string error;

    // True when both PIN fields have enough characters but do not match.
    public bool ShowMismatchIcon =>
        PinCode?.Length >= MinPinLength &&
        ConfirmPinCode?.Length >= MinPinLength &&
        !PinsMatch();

    /// <summary>
    /// Switches to the retry label whenever any error message is set.
    /// </summary>
    public string SubmitButtonText => !string.IsNullOrEmpty(Error) ? Resources.TryAgain_Text : Resources.OK_Text;

    /// <summary>
    /// Not raised by the generated properties, so OnDialogOpened raises it explicitly.
    /// </summary>
    public string PinLengthHint => string.Format(Resources.Fido2SetPinLength_Hint, MinPinLength, MaxPinLength);

    partial void OnPinCodeChanged(SecureString value)
    {
        if (PinCodeErrors != null) { PinCodeErrors = null; }

        // Example: typing a 64th character sets the message; deleting back to 63 clears it because
        // isLengthError is true. The flag is shared with the confirm field, so an in-range edit in
        // either field clears the message.
        if (value != null && value.Length > MaxPinLength)
        {
            Error = string.Format(Resources.Fido2SetPinLength_Hint, MinPinLength, MaxPinLength);
            isLengthError = true;
        }
        else if (isLengthError)
        {
            Error = null;
            isLengthError = false;
        }
    }

    partial void OnConfirmPinCodeChanged(SecureString value)
    {
        if (ConfirmPinCodeErrors != null) { ConfirmPinCodeErrors = null; }

        if (value != null && value.Length > MaxPinLength)
        {
            Error = string.Format(Resources.Fido2SetPinLength_Hint, MinPinLength, MaxPinLength);
            isLengthError = true;
        }
        else if (isLengthError)
        {
            Error = null;
            isLengthError = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanSubmit))]
    public void SubmitSetPin()
    {
        // Clears all state from the previous attempt before validating again.
        Error = null;
        isLengthError = false;
        PinCodeErrors = null;
        ConfirmPinCodeErrors = null;

        // CanSubmit already guarantees both lengths are in range, so only equality is left to
        // check here.
        if (!PinsMatch())
        {
            Error = Resources.Fido2SetPinMismatch_Text;
            // Marks both fields as invalid while the shared mismatch text appears in Error.
            PinCodeErrors = new[] { string.Empty };
            ConfirmPinCodeErrors = new[] { string.Empty };
            return;
        }

        fido2Service.SubmitSetPinCode(Fido2Message, PinCode, ConfirmPinCode);
    }

    /// <summary>
    /// If either PIN is null, the lifted comparison is false, so the command stays disabled.
    /// Lengths 4 and 6 pass this check; the mismatch is caught in SubmitSetPin.
    /// </summary>
    public bool CanSubmit() =>
        PinCode?.Length >= MinPinLength &&
        PinCode?.Length <= MaxPinLength &&
        ConfirmPinCode?.Length >= MinPinLength &&
        ConfirmPinCode?.Length <= MaxPinLength;

    private bool PinsMatch()
    {
        if (PinCode == null || ConfirmPinCode == null) { return false; }
        // Comparing lengths first avoids unmanaged copies when the PINs cannot match.
        if (PinCode.Length != ConfirmPinCode.Length) { return false; }
        return SecureStringEqual(PinCode, ConfirmPinCode);
    }

    /// <summary>
    /// Copies each SecureString into a BSTR, reads both back as strings and compares them
    /// ordinally. The finally block zeroes and frees whichever BSTRs were allocated, even if a
    /// later step throws.
    /// </summary>
    private static bool SecureStringEqual(SecureString s1, SecureString s2)
    {
        IntPtr ptr1 = IntPtr.Zero;
        IntPtr ptr2 = IntPtr.Zero;
        try
        {
            ptr1 = Marshal.SecureStringToBSTR(s1);
            ptr2 = Marshal.SecureStringToBSTR(s2);
            string str1 = Marshal.PtrToStringBSTR(ptr1);
            string str2 = Marshal.PtrToStringBSTR(ptr2);
            return str1 == str2;
        }
        finally
        {
            if (ptr1 != IntPtr.Zero) { Marshal.ZeroFreeBSTR(ptr1); }
            if (ptr2 != IntPtr.Zero) { Marshal.ZeroFreeBSTR(ptr2); }
        }
    }

    [RelayCommand]
    public void Cancel()
    {
        // Unlike Close, this answers the pending request with two empty PINs instead of cancelling
        // the operation.
        fido2Service.SubmitSetPinCode(Fido2Message, new SecureString(), new SecureString());
        PinCode = null;
        ConfirmPinCode = null;
        RequestClose?.Invoke(DialogResult.None);
    }

    [RelayCommand]
    public void Close()
    {
        PinCode = null;
        ConfirmPinCode = null;
        fido2Service.CancelFido2Operation(Fido2Message);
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
        // Clears the PINs again for closes that did not go through Cancel or Close.
        PinCode = null;
        ConfirmPinCode = null;
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        fido2Service = parameters.GetValue<IFido2MessageService>("Fido2MessageService");
        Fido2Message = parameters.GetValue<IHorizonFido2Message>("Fido2Message");
        OnPropertyChanged(nameof(PinLengthHint));
    }

    #endregion

}
