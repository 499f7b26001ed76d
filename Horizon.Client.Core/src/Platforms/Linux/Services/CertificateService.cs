using System.Security.Cryptography.X509Certificates;
using Horizon.Client.Contracts;
using Horizon.Client.UI;
using DialogParameters = Prism.Services.Dialogs.DialogParameters;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Shows a server's certificates in the client's own certificate dialog.
/// </summary>
public class CertificateService(IDialogService dialogService, IViewsService viewsService) : ICertificateService
{
    public void ViewCertificates(X509Certificate2Collection certificates, string server, IWindow windowParent)
    {
        // The dialog preselects the first certificate, so it opens only when there is one.
        if (certificates?.Count > 0)
        {
            _ = dialogService.ShowContentAsync(server, viewsService.CertificatesDetailsView, new DialogParameters { { "Certificates", certificates } },
                null, null, Assets.Resources.Close_Text, DialogButton.Close, windowParent);
        }
    }
}
