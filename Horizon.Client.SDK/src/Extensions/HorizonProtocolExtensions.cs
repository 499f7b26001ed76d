/*
 * Converts protocol names into HorizonProtocol values and picks a protocol that a given list
 * supports. Name matching ignores case, and unknown or empty names give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Horizon.Client.SDK.Extensions
{
    public static class HorizonProtocolExtensions
    {
        public static HorizonProtocol? ParseProtocol(this string? name)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            return name.ToUpper() switch
            {
                "BLAST" => HorizonProtocol.Blast,
                "PCOIP" => HorizonProtocol.PCoIP,
                "RDP" => HorizonProtocol.RDP,
                _ => null,
            };
        }

        public static bool TryParseProtocol(this string? name, out HorizonProtocol? protocol)
        {
            protocol = name.ParseProtocol();
            return protocol.HasValue;
        }

        /// <summary>
        /// Returns protocol only when it is non-null and in supportedProtocols; otherwise,
        /// including when the list is null, it returns defaultProtocol. Example: with the list
        /// {Blast, RDP}, the protocol PCoIP and the default Blast, the result is Blast.
        /// </summary>
        public static HorizonProtocol? GetSupportedProtocol(this IEnumerable<HorizonProtocol>? supportedProtocols, HorizonProtocol? protocol, HorizonProtocol? defaultProtocol = null)
        {
            if (protocol.HasValue && supportedProtocols?.Contains(protocol.Value) == true)
                return protocol;
            return defaultProtocol;
        }
    }
}
