/*
 * Pairs a certificate state with its X509 certificate chain; both are set by the constructor or by
 * an object initializer.
 */
using System.Security.Cryptography.X509Certificates;

namespace Horizon.Client.SDK;

public class HorizonCertificate : IHorizonCertificate
{
    public HorizonCertificate(HorizonCertificateState state, X509Certificate2Collection chain)
    {
        State = state;
        Chain = chain;
    }

    public HorizonCertificateState State { get; init; }

    public X509Certificate2Collection Chain { get; init; }
}
