/*
 * Flags for toggle keys; All is 7, the three bits combined.
 */
namespace EvteTo.Horizon.Client.Contracts;

[Flags]
public enum ToggleKey
{
  None = 0,
  ScrollLock = 1,
  NumLock = 2,
  CapsLock = 4,
  All = ScrollLock | NumLock | CapsLock,
}
