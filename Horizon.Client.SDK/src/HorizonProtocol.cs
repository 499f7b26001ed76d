using System;
using System.ComponentModel.DataAnnotations;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// The protocol access type.
    /// </summary>
    [Flags]
    public enum HorizonProtocol
    {
        /// <summary>
        /// Unknown protocol.
        /// </summary>
        [Display(Name = "RemoteProtocol.Unknown")]
        Unknown = 0,

        /// <summary>
        /// PCoIP protocol.
        /// </summary>
        [Display(Name = "RemoteProtocol.PCoIP")]
        PCoIP = 0x01,

        /// <summary>
        /// Blast protocol.
        /// </summary>
        [Display(Name = "RemoteProtocol.Blast")]
        Blast = 0x02,

        /// <summary>
        /// Microsoft RDP protocol.
        /// </summary>
        [Display(Name = "RemoteProtocol.RDP")]
        RDP = 0x04,
    };
}
