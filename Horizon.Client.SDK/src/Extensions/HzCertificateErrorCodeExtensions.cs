/*
 * Translates certificate error codes from the native API enum into the public
 * HorizonCertificateErrorCode.
 */
namespace Horizon.Client.SDK.Extensions
{
    internal static class HzCertificateErrorCodeExtensions
    {
        public static HorizonCertificateErrorCode ToHorizonCertificateErrorCode(this NativeApi.HzCertificateErrorCode certErrorCode)
        {
            // FataError maps to ServerCertError and SelfSigned maps to WarnButProceed. The tunnel
            // codes keep their names, and every value not listed here becomes None.
            return certErrorCode switch
            {
                NativeApi.HzCertificateErrorCode.FataError => HorizonCertificateErrorCode.ServerCertError,
                NativeApi.HzCertificateErrorCode.TunnelCertMismatch => HorizonCertificateErrorCode.TunnelCertMismatch,
                NativeApi.HzCertificateErrorCode.TunnelThumbPrintIsEmpty => HorizonCertificateErrorCode.TunnelThumbPrintIsEmpty,
                NativeApi.HzCertificateErrorCode.EmptyTunnelThumbPrintConfirm => HorizonCertificateErrorCode.EmptyTunnelThumbPrintConfirm,
                NativeApi.HzCertificateErrorCode.SelfSigned => HorizonCertificateErrorCode.WarnButProceed,
                _ => HorizonCertificateErrorCode.None,
            };
        }
    }
}
