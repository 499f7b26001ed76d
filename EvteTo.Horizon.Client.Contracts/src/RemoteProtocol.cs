/*
 * Unknown sits at -1, apart from the protocols numbered from 0. Display names follow the pattern
 * RemoteProtocol.Blast.
 */
namespace EvteTo.Horizon.Client.Contracts;

using System.ComponentModel.DataAnnotations;

public enum RemoteProtocol
{
  [Display(Name = nameof(RemoteProtocol) + "." + nameof(Unknown))]
  Unknown = -1,
  [Display(Name = nameof(RemoteProtocol) + "." + nameof(Blast))]
  Blast = 0,
  [Display(Name = nameof(RemoteProtocol) + "." + nameof(PCoIP))]
  PCoIP = 1,
  [Display(Name = nameof(RemoteProtocol) + "." + nameof(RDP))]
  RDP = 2,
}
