/*
 * Controls one remote display inside a session. It covers the host view, monitor and layout
 * settings, input grabbing, and redirection of USB, storage, folders, geolocation and WebRTC.
 * Native state changes arrive as events, such as reconnecting, network loss, file transfer state
 * and FIDO2 prompts. Each FIDO2 event hands over an IHorizonFido2Message, and the Submit and
 * Cancel methods take that same type back. IHorizonFactory.CreateRemoteContext builds a context
 * from a handle and its owning session, and IHorizonSession exposes it as RemoteContext.
 */
using System;
using System.Collections.Generic;

namespace Horizon.Client.SDK;

public interface IHorizonRemoteContext : IHorizonObject
{
    IHorizonRemoteHost RemoteHost { get; }

    event HorizonEventHandler<bool> VisibilityChanged;

    event HorizonEventHandler<IHorizonWebrtcSharing> WebrtcSharingPermRequested;

    event HorizonEventHandler<bool> ScreenCaptureReady;

    /// <summary>
    /// Fires with an IHorizonNetworkQualityState. The two NetworkQualitySetting events below carry
    /// a display flag and a uint interval.
    /// </summary>
    event HorizonEventHandler<IHorizonNetworkQualityState> NetworkQualityUpdated;

    event HorizonEventHandler<bool> NetworkQualitySettingEnableDisplayUpdate;

    event HorizonEventHandler<uint> NetworkQualitySettingIntervalUpdate;

    event HorizonEventHandler<bool> GrabStateChanged;

    event HorizonEventHandler<HorizonAppSignInRequest> ShowAppSignInWindow;

    event HorizonEventHandler<HorizonHotKey> HookedHotKeyPressed;

    event HorizonEventHandler GeolocationRedirectionRequested;

    event HorizonEventHandler<HorizonFolderRedirectionMode> FolderRedirectionReady;

    event HorizonEventHandler<HorizonOperationState> FileDragDrop;

    event HorizonEventHandler<HorizonOperationState> FileCopyPaste;

    event HorizonEventHandler Reconnected;

    event HorizonEventHandler Reconnecting;

    event HorizonEventHandler NetworkRecovered;

    event HorizonEventHandler NetworkLost;

    // FIDO2 events
    event HorizonEventHandler<IHorizonFido2Message> Fido2GetPinCode;

    event HorizonEventHandler<IHorizonFido2Message> Fido2SetPinCode;

    event HorizonEventHandler<IHorizonFido2Message> Fido2SetPinSuccess;

    event HorizonEventHandler<IHorizonFido2Message> Fido2OperateSecurityKey;

    event HorizonEventHandler<IHorizonFido2Message> Fido2CancelOperation;

    event HorizonEventHandler<IHorizonFido2Message> Fido2SelectCredential;

    bool ScreenCaptureEnabled { get; }

    int AppSignInWindowTimeout { get; }

    bool RelativeMouseEnabled { get; set; }

    bool IsRelativeMouseSupported { get; }

    bool IsSyncToggleKeysSupported { get; }

    bool AllowDisplayScaling { get; set; }

    bool AutoConnectUsbOnInsert { get; set; }

    bool AutoConnectUsbOnStartup { get; set; }

    /// <summary>
    /// StorageDriveSessionState and StorageDriveRedirectionState share the type
    /// HorizonStorageDriveRedirectionState but are separate members.
    /// </summary>
    HorizonStorageDriveRedirectionState StorageDriveSessionState { get; }

    HorizonUsbRedirectionState UsbRedirectionState { get; }

    HorizonStorageDriveRedirectionState StorageDriveRedirectionState { get; }

    /// <summary>
    /// Write-only, like TopWindow and the Rdp settings: no getter exists to read the value back.
    /// </summary>
    bool ClientEnableMMR { set; }

    bool HasRemotableContent { get; }

    bool IsEnabled { get; set; }

    List<IHorizonRunningApplication> RunningApplications { get; }

    HorizonSize RemoteResolution { get; }

    int[] Monitors { get; set; }

    bool IsMultimon { get; set; }

    bool IsFullscreen { get; set; }

    HorizonSize InitialViewSize { get; }

    HorizonDesktopLayout DesktopLayout { get; set; }

    HorizonProtocol Protocol { get; }

    /// <summary>
    /// Each Tuple holds two ints, named vid and pid by the parameter. Tuple compares by value, so a
    /// duplicate pair in the HashSet is stored once.
    /// </summary>
    void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);

    void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);

    bool Connect();

    void DisplayChanged();

    void WorkAreaChanged();

    void StateChanged();

    void SendCAD();

    /// <summary>
    /// The delay is a uint, so a negative delay cannot be passed.
    /// </summary>
    void RequestGrab(uint delayMS);

    void RequestUngrab();

    void AddRedirectUrl(string url);

    bool SetFolderRedirection(bool autoAccessRemovable, IEnumerable<string> sharingFolders);

    void CancelFileCopyPaste();

    void CancelFileDragDrop();

    bool SetGeolocationRedirectionEnabled(bool enabled);

    void SetEnableWebRTCRedirection(bool enabled);

    void SetFitToViewer(bool fitToViewer);

    void SetAutoSyncToggleKeysMode(HorizonToggleKeysSyncMode syncMode);

    /// <summary>
    /// key and modifier are the same two uints that HzHotKey lays out.
    /// </summary>
    void RegisterHookedHotKey(uint key, uint modifier);

    void SetSendHookedKeysToHostEnabled(bool enabled);

    void RemoteResolutionChanged(int newWidth, int newHeight);

    void RemoteDpiScalingChanged(int newDpi);

    List<IHorizonUsbDevice> EnumerateUsbDevices();

    List<IHorizonStorageDrive> EnumerateStorageDrives();

    void SendScreenCapture();

    /// <summary>
    /// This overload takes a region as left, top, width and height; the parameterless overload
    /// above takes no region.
    /// </summary>
    void SendScreenCapture(int left, int top, int width, int height);

    /// <summary>
    /// The byte buffer and its length are separate arguments, followed by the view size as doubles
    /// and the bar heights as ints.
    /// </summary>
    void ShowOverlayContent(byte[] data, int dataLength, double width, double height, int titleBarHeight, int toolbarHeight);

    void HideOverlayContent();

    void SetFullResolutionForRetinaEnabled(bool enable);

    /// <summary>
    /// The argument has the type that WebrtcSharingPermRequested delivers. That type's Permission
    /// is settable, so an answer can be set on the received object and passed back here.
    /// </summary>
    void SetWebrtcSharingPerm(IHorizonWebrtcSharing result);

    void SetLocalIMEEnable(bool enabled);

    /// <summary>
    /// PINs travel as SecureString, together with an IHorizonFido2Message received from a Fido2
    /// event.
    /// </summary>
    bool SubmitFido2PinCode(IHorizonFido2Message message, System.Security.SecureString pin);

    /// <summary>
    /// Takes the new PIN and its confirmation as two separate SecureStrings.
    /// </summary>
    bool SubmitFido2SetPinCode(IHorizonFido2Message message, System.Security.SecureString pin, System.Security.SecureString confirmPin);

    bool SubmitFido2CredentialSelection(IHorizonFido2Message message, int selectedIndex);

    bool CancelFido2Operation(IHorizonFido2Message message);

    /// <summary>
    /// Write-only window handle; RemoteWindow below is the read-only one.
    /// </summary>
    IntPtr TopWindow { set; }

    IntPtr RemoteWindow { get; }

    /// <summary>
    /// From here on, each Rdp setting is write-only with no getter. Ints set color depth, modes and
    /// cache sizes, and bools switch features.
    /// </summary>
    int RdpColorDepth { set; }

    int RdpAudioRedirectionMode { set; }

    int RdpKeyboardHookMode { set; }

    int RdpBitmapCacheSize { set; }

    int RdpBitmapVirtualCacheSize { set; }

    int RdpBitmapVirtualCache16BppSize { set; }

    int RdpBitmapVirtualCache24BppSize { set; }

    int RdpBitmapVirtualCache32BppSize { set; }

    bool RdpDisableWallpaper { set; }

    bool RdpDisableFullWindowDrag { set; }

    bool RdpDisableMenuAnimations { set; }

    bool RdpDisableTheming { set; }

    bool RdpEnableEnhancedGraphics { set; }

    bool RdpDisableCursorShadow { set; }

    bool RdpRedirectDrives { set; }

    bool RdpAudioRedirectionEnable { set; }

    bool RdpRedirectPrinters { set; }

    bool RdpRedirectPorts { set; }

    bool RdpRedirectSmartCards { set; }

    bool RdpRedirectClipboard { set; }

    bool RdpEnableCompression { set; }

    bool RdpShadowBitmap { set; }

    bool RdpCachePersistenceActive { set; }

    bool RdpRedirectPlugAndPlayDevices { set; }

    bool RdpFontSmoothing { set; }

    bool RdpDesktopComposition { set; }

    bool RdpEnableAutoReconnect { set; }

    bool RdpRedirectAudioCapture { set; }

    bool RdpEnableCredSspSupport { set; }
}
