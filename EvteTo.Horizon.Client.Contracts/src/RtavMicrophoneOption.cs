/*
 * Microphone selection: all, default, or preferred, numbered 0 to 2.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum RtavMicrophoneOption
{
  All = 0,
  Default = 1,
  Preferred = 2,
}
