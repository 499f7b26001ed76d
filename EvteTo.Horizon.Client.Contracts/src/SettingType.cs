/*
 * Identifies setting categories with explicit values 0 to 14, one per member.
 */
namespace EvteTo.Horizon.Client.Contracts;

public enum SettingType
{
  Desktop = 0,
  Application = 1,
  Blast = 2,
  DriveSharing = 3,
  USB = 4,
  Shortcuts = 5,
  GeoSharing = 6,
  Rtav = 7,
  VIP = 8,
  CallsSharing = 9,
  MultiLaunch = 10,
  About = 11,
  DataSharing = 12,
  Security = 13,
  General = 14,
}
