/*
 * Certificate error categories with explicit values 0 through 4, so each name keeps its integer.
 */
namespace Horizon.Client.SDK.NativeApi;

internal enum HzCertificateErrorCode
{
    FataError = 0,
    SelfSigned = 1,
    TunnelCertMismatch = 2,
    TunnelThumbPrintIsEmpty = 3,
    EmptyTunnelThumbPrintConfirm = 4,
}
