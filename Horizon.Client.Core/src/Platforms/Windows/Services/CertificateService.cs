/*
 * Shows server certificates in a Windows certificate dialog owned by an optional parent window.
 */
using Horizon.Client.Platforms.Windows.Controls;
using Horizon.Client.UI;

namespace Horizon.Client.Platforms.Windows.Services
{
    public class CertificateService : Client.Contracts.ICertificateService
    {
        public void ViewCertificates(System.Security.Cryptography.X509Certificates.X509Certificate2Collection? certificates, string server, IWindow? windowParent)
        {
            // A null or empty collection makes the lifted comparison false, so no dialog is shown.
            // A null parent passes a zero handle.
            if (certificates?.Count > 0)
                X509CertificateControl.ShowCertificateDialog(certificates, windowParent?.Handle ?? default);
        }
    }
}
