/*
 * Lists four certificate check modes for protocol connections, numbered 0 to 3. Each Display name
 * is the enum type name, a dot and the member name, for example
 * ProtocolConnectionCertCheckMode.PKI.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

public enum ProtocolConnectionCertCheckMode
{
  [Display(Name = nameof(ProtocolConnectionCertCheckMode) + "." + nameof(Thumbprint))]
  Thumbprint = 0,
  [Display(Name = nameof(ProtocolConnectionCertCheckMode) + "." + nameof(Thumbprint_or_PKI))]
  Thumbprint_or_PKI = 1,
  [Display(Name = nameof(ProtocolConnectionCertCheckMode) + "." + nameof(Thumbprint_and_PKI))]
  Thumbprint_and_PKI = 2,
  [Display(Name = nameof(ProtocolConnectionCertCheckMode) + "." + nameof(PKI))]
  PKI = 3
}
