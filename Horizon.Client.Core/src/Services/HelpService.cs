/*
 * Opens help in the external launcher. A URL from group policy comes first, then one from the user
 * preference; only when both are empty does it use the built-in documentation address with an
 * optional language segment. A configured value that is not an absolute URI, or that points to a
 * local file that does not exist, is not launched, and a dialog reports the failure instead.
 */
using Microsoft.Extensions.Localization;
using Horizon.Client.Contracts;
using Prism.Ioc;
using System;
using Horizon.Client.UI;
using System.Threading.Tasks;
using Horizon.Client.ViewModels;

namespace Horizon.Client.Services;

public class HelpService : IHelpService
{
    private readonly IUriLauncherService uriLauncherService;
    private readonly IGroupPolicies groupPolicies;
    private readonly IPreference preference;
    private readonly IDialogService dialogService;
    private readonly IWindowManager windowManager;

    /// <summary>
    /// Close token of the most recent failure dialog; each new failure disposes it and replaces it.
    /// </summary>
    private DialogCloseToken? contentDialogCloseToken;

    public HelpService(IUriLauncherService uriLauncherService, IGroupPolicies groupPolicies, IPreference preference, IDialogService dialogService, IWindowManager windowManager)
    {
        this.uriLauncherService = uriLauncherService;
        this.groupPolicies = groupPolicies;
        this.preference = preference;
        this.dialogService = dialogService;
        this.windowManager = windowManager;
    }

    public void OpenHelp()
    {
        var helpUri = groupPolicies.HelpURL;
        if (string.IsNullOrEmpty(helpUri))
        {
            helpUri = preference.HelpUri;
        }

        if (!string.IsNullOrEmpty(helpUri))
        {
            if (!TryResolveHelpUri(helpUri, out var launchUri))
            {
                // Not awaited, so OpenHelp returns while the dialog may still be open.
                _ = ShowHelpPageOpenFailedAsync(helpUri);
                return;
            }

            uriLauncherService.Launch(launchUri, true);
            return;
        }

        // Adds the language segment only when the resource is non-empty; otherwise the address has
        // no language part.
        var languageInHelpLink = string.IsNullOrEmpty(Assets.Resources.LanguageNameInHelpLink)
            ? string.Empty
            : $"/{Assets.Resources.LanguageNameInHelpLink}";
        var baseUri = $"https://docs.helpsite.example{languageInHelpLink}";
        string helpDocIndex = "/bundle/HorizonClient-WindowsGuideVmulti/page/HorizonClientforWindowsGuide.html";

        uriLauncherService.Launch(new Uri(baseUri + helpDocIndex), true);
    }

    private async Task ShowHelpPageOpenFailedAsync(string helpUri)
    {
        // Disposes the earlier token before creating a new one, so every failure dialog gets its
        // own fresh token.
        contentDialogCloseToken?.Dispose();
        contentDialogCloseToken = new DialogCloseToken();

        await dialogService.ShowContentAsync(
            title: Assets.Resources.HelpPageOpenFailed_Title, 
            content: string.Format(Assets.Resources.HelpPageOpenFailed_Text, helpUri),
            primaryButtonText: Assets.Resources.OK_Text, 
            secondaryButtonText: null, 
            closeButtonText: "✕", 
            defaultButton: DialogButton.Primary, 
            windowManager.MainWindow, 
            primaryCommandParameter: null, 
            additionalClassNames: ["DesktopActionNotAllowed"], 
            dialogCloseToken: contentDialogCloseToken, 
            highlightUnsupportedByGPOSettings: true,
            configure: null, 
            metadataText: ErrorFooterHelper.GetText(groupPolicies)).ConfigureAwait(true);
    }

    private static bool TryResolveHelpUri(string value, out Uri uri)
    {
        if (!Uri.TryCreate(value, UriKind.Absolute, out uri))
        {
            return false;
        }

        // A file URI passes only if the file exists locally; non-file URIs are accepted without
        // any reachability check.
        if (uri.IsFile && !System.IO.File.Exists(uri.LocalPath))
        {
            return false;
        }

        return true;
    }
}
