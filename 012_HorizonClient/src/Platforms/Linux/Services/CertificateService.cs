using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.Contracts;
using Horizon.Client.UI;

namespace Horizon.Client.Platforms.Linux.Services;

/// <summary>
/// Shows a server's certificates by writing them to a PEM file and opening it with the desktop's
/// viewer (xdg-open).
/// </summary>
public class CertificateService : ICertificateService
{
    public void ViewCertificates(X509Certificate2Collection certificates, string server, IWindow windowParent)
    {
        var file = Path.Join(Path.GetTempPath(), $"{string.Join("_", server.Split(Path.GetInvalidFileNameChars()))}.pem");
        File.WriteAllText(file, string.Concat(certificates.Select(c => c.ExportCertificatePem() + "\n")));
        Process.Start(new ProcessStartInfo("xdg-open", [file]) { UseShellExecute = false })?.Dispose();
    }
}
