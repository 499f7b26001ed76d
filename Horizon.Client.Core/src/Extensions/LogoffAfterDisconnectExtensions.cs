/*
 * Picks the localized disconnect prompt and fills in a shadow-session or desktop-session label.
 */
#region

using Horizon.Client.Assets;

#endregion

namespace Horizon.Client.Extensions;

public static class LogoffAfterDisconnectExtensions
{
    /// <summary>
    /// Any non-zero count, negatives included, selects the log-off wording. For example, -1 and 5
    /// both do, while 0 gives the plain disconnect text.
    /// </summary>
    public static string GetDisconnectPrompt(this int munites, bool isShadowSession)
        => munites >= 1 || munites <= -1
            ? string.Format(Resources.LogoffAfterDisconnectPrompt_Format, isShadowSession ? Resources.ShadowSession_Text : Resources.DesktopSession_Text)
            : string.Format(Resources.DisconnectFromSession_Format, isShadowSession ? Resources.ShadowSession_Text : Resources.DesktopSession_Text);
}
