/*
 * Codes 0 to 6 for peer certificate outcomes, separating server and tunnel cases.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum PeerCertificateErrorCode
{
  None = 0,
  WarnButProceed = 1,
  ServerCertMismatch = 2,
  ServerCertError = 3,
  TunnelCertMismatch = 4,
  TunnelThumbPrintIsEmpty = 5,
  EmptyTunnelThumbPrintConfirm = 6
}
