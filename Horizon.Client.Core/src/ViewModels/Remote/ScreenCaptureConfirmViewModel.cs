/*
 * Confirmation dialog for screen capture. It shows the stored don't-ask-again setting and closes
 * with a primary result on allow or a secondary result on cancel.
 */
using System;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using Horizon.Client.Contracts;
using Horizon.Client.UI;
using Horizon.Client.Extensions;
using IDialogParameters = Prism.Services.Dialogs.IDialogParameters;

namespace Horizon.Client.ViewModels.Remote;

public partial class ScreenCaptureConfirmViewModel : ViewModelBase, IDialogAware
{
    private readonly IPreference preference;

    [ObservableProperty]
    private bool screenCapturePromptSuppressed;

    public event Action<DialogResult>? RequestClose;

    [RelayCommand]
    public void AllowScreenCapture()
    {
        // The checkbox is saved only on allow; cancelling leaves the stored setting untouched.
        preference.ScreenCapturePromptSuppressed = ScreenCapturePromptSuppressed;
        RequestClose?.Invoke(DialogResult.Primary);
    }

    [RelayCommand]
    public void CancelScreenCapture()
    {
        RequestClose?.Invoke(DialogResult.Secondary);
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
        // Reloaded on each opening, so a checkbox change made in a cancelled prompt does not carry
        // over.
        ScreenCapturePromptSuppressed = preference.ScreenCapturePromptSuppressed;
    }

    public ScreenCaptureConfirmViewModel(IPreference preference)
    {
        this.preference = preference;
        ScreenCapturePromptSuppressed = preference.ScreenCapturePromptSuppressed;
    }
}
