using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;

namespace EvteTo.Horizon.Client.SDK
{
    /// <summary> Horizon session interface. </summary>
    public interface IHorizonSession
    {
        /// <summary>
        /// Unsafe indexer that takes and returns raw NativeStringRef pointers, so callers need an
        /// unsafe context. IndexerName makes other .NET languages see it as InternalImpl rather
        /// than Item. No ownership or lifetime rule for the returned pointer is stated here.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("InternalImpl")]
        unsafe std.NativeStringRef* this[std.NativeStringRef* p0] { get; }
        /// <summary> Returns the Horizon resource's display name. </summary>
        string Name { get; }
        /// <summary> Returns the Horizon resource's ID. </summary>
        string Id { get; }
        /// <summary> Returns the Horizon resource's session GUID (Desktop on the client side sense). </summary>
        string SessionGuid { get; }
        /// <summary> Returns the Horizon resource's origin ID (Desktop pool object ID). </summary>
        string OriginId { get; }
        /// <returns>True if this session is a desktop session, false if not.</returns>
        bool IsDesktop { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>True if this session is an application session, false if not.</returns>
        bool IsApplication { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>True if this session has been connected, false if not.</returns>
        bool IsConnected { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>Status of connecting with the Horizon resource.</returns>
        HorizonEntitlementConnectionState ConnectionState { get; }
        /// <returns>True if this session was activated, false if not.</returns>
        bool IsActivated { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>True if the session can be reset, false if not.</returns>
        bool CanReset { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>True if the session can be restarted, false if not.</returns>
        bool CanRestart { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <returns>
        /// The protocol of the session.  <br />
        /// Example Usage: <br />
        ///   IF NOT connected, returns HorizonProtocol.None <br />
        ///   IF Connected to a local desktop, returns HorizonProtocol.Local <br />
        ///   IF Connected to a desktop or app session NOT through Unified Access Gateway, returns HorizonProtocol.BlastUDP <br />
        ///   IF Connected to a desktop or app session through Unified Access Gateway, returns HorizonProtocol.BlastTCP
        /// </returns>
        HorizonProtocol Protocol { get; }
        /// <summary> Default desktop layout to be used for connecting. </summary>
        HorizonDesktopLayout DesktopLayout { get; set; }
        /// <summary> Gets the initial view size of the session. </summary>
        HorizonSize InitialViewSize { get; }
        /// <returns>True if the viewer is in full-screen mode, false if not.</returns>
        bool IsFullscreen { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <returns>True if the viewer is in multi-monitor mode, false if not.</returns>
        bool IsMultimon { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary> Monitor indexes to select for desktop session. Valid values are 0..MaxNumOfMonitors-1. </summary>
        IList<int> Monitors { get; set; }
        /// <summary> Gets the remote desktop's screen-resolution width and height. </summary>
        HorizonSize RemoteResolution { get; }
        /// <summary> List of IHorizonRunningApplication objects. </summary>
        List<IHorizonRunningApplication> RunningApplications { get; }
        /// <summary> True if this session has remotable content session, false if not. </summary>
        bool HasRemotableContent { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> True if this session is in prelaunch mode, false if not. </summary>
        bool InPrelaunchMode { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> Enable/Disable Multimedia Redirection. </summary>
        bool ClientEnableMMR { [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <returns>USB session state of the USB device.</returns>
        HorizonUsbSessionState UsbSessionState { get; }
        /// <returns>Session manager's state of the storage driver.</returns>
        HorizonStorageDriveSessionState StorageDriveSessionState { get; }
        /// <summary> Automatically connect USB device at startup enabled/disabled. </summary>
        bool AutoConnectUsbOnStartup { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Sets USB devices to automatically connect to session on startup. <br />
        /// Session/Global Preferences >> USB Devices tab >> Auto-connect settings <br />
        /// </summary>
        void SetAutoConnectUsbDevicesOnStartup(HashSet<Tuple<int, int>> vidpidList);
        /// <summary> Automatically connect when USB device inserted enabled/disabled. </summary>
        bool AutoConnectUsbOnInsert { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary>
        /// Sets USB devices to automatically connect to session with the USB device is plugged in. <br />
        /// Session/Global Preferences >> USB Devices tab >> Auto-connect settings
        /// </summary>
        void SetAutoConnectUsbDevicesOnInsert(HashSet<Tuple<int, int>> vidpidList);
        /// <summary> Enable/Disable the feature of ignoring the dpi setting from host(desktop/application). </summary>
        bool AllowDisplayScaling { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary> The timeout in minutes that triggers an application session to log off. </summary>
        int LogoffAfterDisconnectMins { get; }
        /// <summary> True if this session is forever session. False otherwise. </summary>
        bool IsForeverSession { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> True if client session can be multiple launch, non-forever, no restart or reset.</summary>
        bool IsMultiLaunchMode { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> True if this session is a collaboration session, false if not.</summary>
        bool IsCollaboration { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> True if client session can force keyboard's toggle key to be the same as host for this session.</summary>
        bool IsSyncToggleKeysSupported { [return: MarshalAs(UnmanagedType.U1)] get; }
        /// <summary> True if client session supports Blast Relative Mouse</summary>
        HorizonRelativeMouseSupport IsRelativeMouseSupported { get; }
        /// <summary> Enable/Disable Blast Relative Mouse mode in a session. </summary>
        bool RelativeMouseEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }
        /// <summary> The timeout in milliseconds of Application Sign In window. </summary>
        int AppSignInWindowTimeout { get; }
        /// <summary> Enable/Disable Screen Capture </summary>
        bool ScreenCaptureEnabled { [return: MarshalAs(UnmanagedType.U1)] get; [param: MarshalAs(UnmanagedType.U1)] set; }

        /// <summary> Indicates the last disconnected reason. </summary>
        HorizonSessionDisconnectedReason DisconnectedReason { get; }

        /// <summary> Raised when connecting to the agent. </summary>
        HorizonEventT<IHorizonSession> Connecting { get; }
        /// <summary> Raised after loading. </summary>
        HorizonEventT<IHorizonSession> Loading { get; }
        /// <summary> Raised after connecting to the agent. </summary>
        HorizonEventT<IHorizonSession> Connected { get; }
        /// <summary> Occurs when a session window is changed between invisible and visible. </summary>
        HorizonEventT<bool> VisibilityChanged { get; }
        /// <summary> Occurs when a session is disconnected. </summary>
        HorizonEventT<String> Disconnected { get; }   // disconnectedReason
        /// <summary> Raised when reconnecting to the agent. </summary>
        HorizonEventT<IHorizonSession> Reconnecting { get; }
        /// <summary> Raised when reconnected to the agent. </summary>
        HorizonEventT<IHorizonSession> Reconnected { get; }
        /// <summary> Raised when file copy-paste progress updated. </summary>
        HorizonEventT<int> FileCopyPasteProgress { get; }
        /// <summary> Occurs when a session is disconnected due to error during file copy-paste operation. </summary>  
        HorizonEventT<HorizonFileCopyPasteResult> FileCopyPasteError { get; }
        /// <summary> Raised when file drag-and-drop progress updated. </summary>
        HorizonEventT<int> FileDragDropProgress { get; }
        /// <summary> Occurs on an error during file drag-and-drop operation. </summary>  
        HorizonEventT<HorizonFileDragDropResult> FileDragDropError { get; }

        /// <summary> Raised after entitlement setting is ready <br />
        /// Receiver is an IHorizonSession object of which FolderRedirectionReady event is called. <br />
        /// Sender is the folder redirection setting. <br />
        /// </summary>
        HorizonEventT<HorizonFolderRedirectionMode> FolderRedirectionReady { get; }

        /// <summary> Occurs when geolocation redirection needs to be started <br />
        /// Receiver is an IHorizonSession object of which GeolocationRedirectionRequested event is called. <br />
        /// Unused sender. <br />
        /// </summary>
        HorizonEventT<IHorizonSession> GeolocationRedirectionRequested { get; }

        /// <summary> Occurs when the viewer receives a request for sharing WebRTC permission from the agent. <br />
        /// Receiver is an IHorizonSession object of which event is called. <br />
        /// Sender is the token associated with the request. <br />
        /// </summary>
        HorizonEventT<HorizonWebrtcSharingRequest> WebrtcSharingPermRequested { get; }

        /// <summary> Occurs when a registered hot key is pressed. <br />
        /// Receiver is an IHorizonSession object of which HookedHotKeyPressed event is called. <br />
        /// Sender is hot key that was registered. <br />
        /// </summary>
        HorizonEventT<HorizonHotKey> HookedHotKeyPressed { get; }

        ///<summary> Occurs when application sign-in window should show to let user input credential for ADFS signing-in <br />
        /// Receiver is an IHorizonSession object of which event is called. <br />
        /// Sender is an HorizonAppSignInWindowRequest object containing the parameters for application sign-in window. <br />
        /// Return HorizonAppSignInWindowResult.DISCONNECT to disallow showing sign-in window, 
        ///                                  HorizonAppSignInWindowResult.GRANTED to show sign-in window. <br />
        /// If the application sign-in window is allowed to show, the hander should handle navigation-completed event of the <br />
        /// application sign-in window and check whether the URI is for sign-in completed or canceled. <br />
        /// If the URI is for sign-in completion or cancellation, call StopAppSignInWindow method to close the application sign-in window <br />
        /// and proceed to launch the application or cancel the launch. <br />
        /// </summary>
        HorizonEventT<HorizonAppSignInWindowRequest> ShowAppSignInWindow { get; }

        /// <summary> Occurs when the grab state is changed. <br />
        /// Receiver is an IHorizonSession object of which GrabSTateChanged event is called. <br />
        /// Sender is the new grab state (true = grabbed, false = ungrabbed). <br />
        /// </summary>
        HorizonEventT<bool> GrabStateChanged { get; }

        /// <summary>
        /// Raised with an IHorizonNetworkQualityState snapshot. Whether quality info is shown, and
        /// how often, is reported separately by NetworkQualitySettingEnableDisplayUpdate and
        /// NetworkQualitySettingIntervalUpdate below.
        /// </summary>
        HorizonEventT<IHorizonNetworkQualityState> NetworkQualityUpdated { get; }

        /// <summary> Occurs when the screen capture function is read. <br />
        /// Receiver is an IHorizonSession object of which ScreenCaptureFunctionReady event is called. <br />
        /// </summary>
        HorizonEventT<bool> ScreenCaptureFunctionReady { get; }

        /// <summary> Occurs when a desktop's network quality setting is updated. <br />
        /// or an application's network quality setting is updated. <br />
        /// Receiver is an IHorizonSession object of which NetworkQualitySettingEnableDisplayUpdate event is called. <br />
        /// Param is a boolean, true means displaying quality info, false means hiding quality info. <br />
        /// </summary>
        HorizonEventT<bool> NetworkQualitySettingEnableDisplayUpdate { get; }

        /// <summary> Occurs when a desktop's network quality setting is updated. <br />
        /// or an application's network quality setting is updated. <br />
        /// Receiver is an IHorizonSession object of which NetworkQualitySettingIntervalUpdate event is called. <br />
        /// Param is the updated interval. <br />
        /// </summary>
        HorizonEventT<uint> NetworkQualitySettingIntervalUpdate { get; }

        /// <summary> Connect to a Horizon remote desktop. </summary>
        /// <param name="width">The requested initial width.</param>
        /// <param name="height">The requested initial height.</param>
        /// <returns>true to init, false if failed.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool Connect(IHorizonRemoteContext context, int width, int height);

        /// <summary> Disconnects the Horizon session. </summary>
        void Disconnect();

        /// <returns>true to show window, false if failed.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ShowAppWindow(UInt32 appWindowId);

        /// <summary> Bring application session to front. This method is ment for application session use only. </summary>
        /// <returns>true bring session to front, false if failed.</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        bool BringAppSessionToFront();

        /// <summary>
        /// Carries no arguments and returns nothing, so the call itself is the only signal the
        /// session gets; it cannot report failure to the caller.
        /// </summary>
        void DisplayChanged();
        /// <summary>
        /// Like DisplayChanged, this takes no data and returns nothing.
        /// </summary>
        void WorkAreaChanged();

        /// <summary> Window was moved or resized </summary>
        void StateChanged();

        /// <summary> Logoff the client session. </summary>
        void Logoff();

        /// <summary> Reset the desktop. </summary>
        void Reset();

        /// <summary> Restart the desktop. </summary>
        void Restart();

        /// <summary>
        /// Returns void, so there is no success or failure result for the caller to check.
        /// </summary>
        void SendCAD();
        /// <summary>
        /// The delay is unsigned and in milliseconds, so a negative delay cannot be passed. The
        /// call returns nothing; the resulting state is reported through GrabStateChanged, where
        /// true means grabbed.
        /// </summary>
        void RequestGrab(UInt32 delayMS);
        /// <summary>
        /// Counterpart of RequestGrab. The resulting state is reported through GrabStateChanged
        /// with false, not through a return value.
        /// </summary>
        void RequestUngrab();
        /// <summary>
        /// Returns void, so a rejected or duplicate URL is not reported back to the caller.
        /// </summary>
        void AddRedirectUrl(string url);

        /// <summary> Apply folder redirection setting. </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool ApplyFolderRedirectionSetting(HorizonFolderRedirectionSetting setting);

        /// <summary> Cancel file copy-paste operation. </summary>
        void CancelFileCopyPaste();

        /// <summary> Cancel file drag-and-drop operation. </summary>
        void CancelFileDragDrop();

        /// <summary> Enable/Disable geolocation redirection </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        bool SetGeolocationRedirectionEnabled([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary> Enable/Disable local IME. </summary>
        void SetLocalIMEEnable([MarshalAs(UnmanagedType.U1)] bool enabled);

        ///<summary>Enable/Disable WebRTC redirection.</summary>
        void SetEnableWebRTCRedirection([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary> Set the result of user's action of sharing WebRTC permission.</summary>
        void SetWebrtcSharingPerm(HorizonWebrtcSharingResult result);

        /// <summary> Fit to viewer. </summary>
        void SetFitToViewer([MarshalAs(UnmanagedType.U1)] bool fitToViewer);

        ///<summary> Sync toggle key in session mode.</summary>
        void SetAutoSyncToggleKeysMode(int syncMode);

        /// <summary>
        /// The flag is marshalled as a single byte (U1), matching the other bool members of this
        /// interface; changing the attribute changes the native signature.
        /// </summary>
        void SetSessionEnabled([MarshalAs(UnmanagedType.U1)] bool enabled);

        /// <summary> Register a hot key to be hooked. </summary>
        void RegisterHookedHotKey(UInt32 key, UInt32 modifier);

        /// <summary>
        /// RemoteResolution has only a getter, so new remote dimensions come in through this
        /// method. Width and height are signed ints, and no range is enforced in this declaration.
        /// </summary>
        void RemoteResolutionChanged(int newWidth, int newHeight);

        /// <summary>
        /// Takes the new DPI as a signed int and returns nothing, so an out-of-range value produces
        /// no error result here.
        /// </summary>
        void RemoteDpiScalingChanged(int newDpi);

        /// <summary> Sets ths session state to be active. </summary>
        void SetActivated([MarshalAs(UnmanagedType.U1)] bool activated);

        /// <summary> Enumerates USB devices. </summary>
        List<IHorizonUsbDevice> EnumerateUsbDevices();

        /// <summary> Enumerates storage drives. </summary>
        List<IHorizonStorageDrive> EnumerateStorageDrives();

        ///<summary> send host screen capture to server storage manager </summary >
        void SendScreenCapture(int Left, int Top, int Width, int Height);

        /// <summary>
        /// Overload with no rectangle, unlike SendScreenCapture(Left, Top, Width, Height) above; it
        /// takes no region from the caller.
        /// </summary>
        void SendScreenCapture();

        /// <summary> Allocates a remote context. </summary>
        IHorizonRemoteContext CreateRemoteContext();
    }
}
