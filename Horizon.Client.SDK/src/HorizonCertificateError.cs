/*
 * Captures a certificate error from a native handle as managed values: the insecure connection,
 * URL, message, mapped error code and certificate chain, all read once in the constructor.
 */
using System.Security.Cryptography.X509Certificates;
using Horizon.Client.SDK.Extensions;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

public class HorizonCertificateError : IHorizonCertificateError
{
    public X509Certificate2Collection Certificates { get; } = new();

    public HorizonCertificateError(nint handle)
    {
        Connection = new HorizonInsecureConnection(HzCertificateError.GetConnection(handle));
        Url = HzCertificateError.GetUrl(handle);
        ErrorMessage = HzCertificateError.GetErrorMessage(handle);
        ErrorCode = HzCertificateError.GetErrorCode(handle).ToHorizonCertificateErrorCode();
        // The temporary collection wrapper takes the native certificate list and frees it after
        // its DER data is copied into Certificates.
        using (HorizonCertificatesObject certObject = new HorizonCertificatesObject(HzCertificateError.GetCertificates(handle)))
        {
            Certificates.AddRange(certObject.ToX509Certificate2Collection());
        }
    }

    public IHorizonInsecureConnection? Connection { get; }

    public string? Url { get; }

    public string? ErrorMessage { get; }

    public HorizonCertificateErrorCode ErrorCode { get; }
}
