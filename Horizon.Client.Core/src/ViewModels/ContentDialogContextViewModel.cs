/*
 * Holds the error message for a content dialog, along with the footer text from group policies.
 */
using Horizon.Client.Contracts;
using Prism.Mvvm;

namespace Horizon.Client.ViewModels;

public class ContentDialogContextViewModel : BindableBase
{
    private IGroupPolicies groupPolicies;
    private string errorMessage;

    public string ErrorMessage
    {
        get => errorMessage;
        set => SetProperty(ref errorMessage, value);
    }

    /// <summary>
    /// Read from the policies on each get and never cached, with no change notice.
    /// </summary>
    public string ErrorFooterText => groupPolicies.ErrorFooterText;

    public ContentDialogContextViewModel(IGroupPolicies groupPolicies, string errorMessage)
    {
        this.groupPolicies = groupPolicies;
        this.errorMessage = errorMessage;
    }
}
