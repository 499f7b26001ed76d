/*
 * Reads error footer text from group policies, turning null into empty, and shows the footer only
 * when both the footer text and the current error are non-empty.
 */
using Horizon.Client.Contracts;

namespace Horizon.Client.ViewModels;

public static class ErrorFooterHelper
{
    public static string GetText(IGroupPolicies policies)
    {
        return policies.ErrorFooterText ?? string.Empty;
    }

    public static bool IsVisible(string footerText, string currentError)
    {
        return !string.IsNullOrEmpty(footerText) && !string.IsNullOrEmpty(currentError);
    }
}
