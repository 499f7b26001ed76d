/*
 * Enumerates the protocol connection certificate check modes, each tagged with a Display name
 * string; the explicit values 0 to 3 keep each number fixed even if members are reordered.
 */
using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// Defines the certificate verification mode.
    ///</summary>
    public enum HorizonProtocolCertificateMode
    {
        [Display(Name = "ProtocolConnectionCertCheckMode.Thumbprint")]
        Thumbprint = 0,
        [Display(Name = "ProtocolConnectionCertCheckMode.Thumbprint_or_PKI")]
        Thumbprint_or_PKI = 1,
        [Display(Name = "ProtocolConnectionCertCheckMode.Thumbprint_and_PKI")]
        Thumbprint_and_PKI = 2,
        [Display(Name = "ProtocolConnectionCertCheckMode.PKI")]
        PKI = 3
    }
}
