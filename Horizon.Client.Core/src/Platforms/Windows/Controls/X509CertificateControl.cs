using System.Security.Cryptography.X509Certificates;
using Windows.Win32;
using Windows.Win32.Foundation;

namespace Horizon.Client.Platforms.Windows.Controls;

/// <summary>
/// Shows the system certificate dialog.
/// </summary>
public static class X509CertificateControl
{
    /// <summary>
    /// CERT_STORE_CERTIFICATE_CONTEXT: the context passed is a certificate.
    /// </summary>
    private const uint CertStoreCertificateContext = 1;

    /// <summary>
    /// Shows the first certificate of the collection, the server's own; the dialog builds its
    /// chain. The dialog is modal to the given window.
    /// </summary>
    public static unsafe void ShowCertificateDialog(X509Certificate2Collection certificates, nint hwndParent)
    {
        PInvoke.CryptUIDlgViewContext(CertStoreCertificateContext, (void*)certificates[0].Handle, new HWND(hwndParent), null, 0, null);
    }
}
