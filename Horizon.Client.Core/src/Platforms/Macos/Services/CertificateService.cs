/*
 * Implements the certificate service contract with only an empty constructor and no members of its
 * own.
 */
using Security;
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.Contracts;
using Horizon.Client.Platforms.Macos.Contracts;

namespace Horizon.Client.Platforms.Macos.Services;

public class CertificateService : ICertificateService
{
    public CertificateService()
    {
    }
}
