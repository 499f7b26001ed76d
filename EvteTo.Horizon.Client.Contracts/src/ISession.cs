/*
 * Declares one remote desktop or application session on a server. It covers the session's
 * identity, kind and protocol, its connection and device-redirection state, and the calls a client
 * makes on it. Those calls include connecting, switching to it, grabbing input, sending screen
 * captures, and logging off, resetting or restarting.
 */
namespace EvteTo.Horizon.Client.Contracts;

public interface ISession
{
  IServer Server { get; }
  string Id { get; }
  string SessionGuid { get; }
  string Name { get; }
  /// <summary>
  /// The kind is given by three independent bools rather than one enum value.
  /// </summary>
  bool IsDesktop { get; }
  bool IsApplication { get; }
  bool IsCollaboration { get; }
  bool CanReset { get; }
  bool CanRestart { get; }
  bool SwitchTo();
  bool ShowAppWindow(uint appWindowId);
  bool BringAppSessionToFront();
  /// <summary>
  /// The grab delay is in milliseconds as a uint, so it cannot be negative.
  /// </summary>
  void RequestGrab(uint delayMS);
  void RequestUngrab();
  void Minimize();
  RemoteProtocol Protocol { get; }
  DesktopLayout DesktopLayout { get; }
  Preferences.ISessionPreference Preference { get; }
  List<IRunningApplication> RunningApplications { get; }
  bool HasRemotableContent { get; }
  bool IsMeaningful { get; }
  bool InPrelaunchMode { get; }
  bool IsConnected { get; }
  EntitlementConnectionState ConnectionState { get; }
  /// <summary>
  /// Write-only, like AllowDisplayScaling and IsEnabled, so callers cannot read back what they set.
  /// </summary>
  bool ClientEnableMMR { set; }
  UsbSessionState UsbSessionState { get; }
  StorageDriveSessionState StorageDriveSessionState { get; }
  bool AutoConnectUsbOnInsert { get; set; }
  /// <summary>
  /// Devices are keyed by (vid, pid) int pairs matching IUsbDevice.Vid and Pid. The HashSet holds
  /// each pair once.
  /// </summary>
  void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);
  bool AllowDisplayScaling { set; }
  bool AutoConnectUsbOnStartup { get; set; }
  void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
  int LogoffAfterDisconnectMins { get; }
  bool IsForeverSession { get; }
  bool IsSyncToggleKeysSupported { get; }
  bool IsMultiLaunchMode { get; }
  bool IsRelativeMouseSupported { get; }
  bool RelativeMouseEnabled { get; set; }
  bool IsFullscreen { get; set; }
  bool IsMultimon { get; set; }
  IList<int> Monitors { get; set; }
  bool ScreenCaptureEnabled { get; }
  bool IsEnabled { set; }
  DesktopSize InitialViewSize { get; }
  bool IsActivated { get; }
  void AddRedirectUrl(string url);
  bool Connect(Preferences.IPreference preference);
  void Disconnect();
  void SetLocalIMEEnable(bool enabled);
  void SetEnableWebRTCRedirection(bool enabled);
  bool ApplyFolderRedirectionSetting(bool autoAccessRemovable, IList<string> sharingFolders);
  void SetGeolocationRedirectionEnabled(bool enabled);
  List<IUsbDevice> EnumerateUsbDevices();
  List<IStorageDrive> EnumerateStorageDrives();
  void SetWebrtcSharingPerm(bool allowed);
  string GetJumpListIconWithPath();
  void SetFitToViewer(bool fitToViewer);
  /// <summary>
  /// ToggleKey is a flags enum, so NumLock | CapsLock, which is 6, selects two keys in one call.
  /// </summary>
  void SetAutoSyncToggleKeysMode(ToggleKey toggleKeys);
  void AddHookedHotKey(uint key, uint modifier);
  void SetActivated(bool activated);
  void DisplayChanged();
  void WorkAreaChanged();
  void SendScreenCapture();
  void SendScreenCapture(int Left, int Top, int Width, int Height);
  void SendCAD();
  void Logoff();
  void Reset();
  void Restart();
  void CancelFileCopyPaste();
  void CancelFileDragDrop();
  SessionDisconnectedReason DisconnectedReason { get; }
}
