using System;

namespace Horizon.Client.SDK
{
    /// <summary>
    /// These are the group events which may be reported by the client group via its eventCallback.
    /// </summary>
    enum HorizonEvent
    {
        /// <summary>Connecting to the user's primary Connection Server.</summary>
        Connecting = 1,
        /// <summary>Connection to the Connection Server is established.</summary>
        Connected,
        /// <summary>Handoff a process from a SUB to a PRIMARY.</summary>
        Handoff,
        /// <summary>Connection Server instance could not be contacted.</summary>
        ConnectionFailed,
        /// <summary>Client needs to do an interactive authentication with Connection Server.</summary>
        AuthenticationRequired,
        /// <summary>Check pin dialog appears.</summary>
        Authenticating,
        /// <summary>The authentication with the Connection Server failed.</summary>
        AuthenticationFailed,
        /// <summary>Windows login is complete.</summary>
        LoggedIn,
        /// <summary>Broker entitlement.</summary>
        Loaded,
        /// <summary>New entitlement icon is downloaded and ready.</summary>
        IconReady,
        /// <summary>All icons are downloaded.</summary>
        AllIconsReady,
        /// <summary>Session locked.</summary>
        Locked,
        /// <summary>Session Unlocking.</summary>
        Unlocking,
        /// <summary>Session Unlocked.</summary>
        Unlocked,
        /// <summary>HzcIsAuthenticatedEvent.</summary>
        GetAuthStatusDone,
        /// <summary>User tries to launch a session.</summary>
        Launching,
        /// <summary>A desktop launch failed.</summary>
        LaunchFailed,
        /// <summary>User successfully launched session.</summary>
        LaunchDone,
        /// <summary>Pre-launch failed; desktop-logout is called for chrome notifications.</summary>
        PrelaunchFailed,
        /// <summary>Idle timeout warning. Session countdown.</summary>
        IdleTimeoutWarning,
        /// <summary>Idle time exceeds timeout for session</summary>
        IdleTimeout,
        /// <summary>Created remote session.</summary>
        SessionCreated,
        /// <summary>Remote session url retrieved, can proceed connect to remote session.</summary>
        SessionReadyToConnect,
        /// <summary>Connecting to remote session.</summary>
        SessionConnecting,
        /// <summary>Loading resource in remote session.</summary>
        SessionLoading,
        /// <summary>Connected to remote session.</summary>
        SessionConnected,
        /// <summary>There is no item in the session. Session is about to close.</summary>
        SessionEmptied,
        /// <summary>Session window became visible or invisible</summary>
        SessionVisibilityChanged,
        /// <summary>Session is reconnecting</summary>
        SessionReconnecting,
        /// <summary>Session reconnected</summary>
        SessionReconnected,
        /// <summary>Session disconnected</summary>
        SessionDisconnected,
        /// <summary>Session unlocked via true sso</summary>
        SessionTrueSSOUnlock,
        /// <summary>Session ended</summary>
        SessionEnded,
        /// <summary>Broker session timeout warning. Session countdown.</summary>
        BrokerSessionTimeoutWarning,
        /// <summary>Broker session time exceeds timeout</summary>
        BrokerSessionTimeout,
        /// <summary>successfully refreshed application launch shortcuts.</summary>
        ShortcutsInstalled,
        /// <summary>successfully removed application launch shortcuts.</summary>
        ShortcutsUninstalled,
        /// <summary> Triggered once a user initiated a logout</summary>
        LoggingOut,
        /// <summary> Triggered once a logout is required </summary>
        LogoutRequired,
        /// <summary> Triggered once a user has been logged out successfully</summary>
        LoggedOut,
        /// <summary>File copy paste progress</summary>
        FileCopyPasteProgress,
        /// <summary>File copy paste error</summary>
        FileCopyPasteError,
        /// <summary>File drag and drop progress</summary>
        FileDragDropProgress,
        /// <summary>File drag and drop error</summary>
        FileDragDropError,
        /// <summary> Triggered once a folder has been redirected </summary>
        FolderRedirectionReady,
        /// <summary>Desktop application association registered</summary>
        AppAssociationRegistered,
        /// <summary>Desktop application association unregistered</summary>
        AppAssociationUnregistered,
        /// <summary>SmartCard event, Removing for some reason.</summary>
        SmartCardRemoved,
        /// <summary>Geolocation Redirection requested.</summary>
        GeolocationRedirectionRequested,
        /// <summary>WebRTC sharing permission requested.</summary>
        WebrtcSharingPermRequested,
        /// <summary>Launch_SwitchProtocol</summary>
        Launch_SwitchProtocol,
        /// <summary>Launch_Retry</summary>
        Launch_Retry,
        /// <summary>BrokerError_Configuration</summary>
        BrokerError_Configuration,
        /// <summary>BrokerError_KillSession</summary>
        BrokerError_KillSession,
        /// <summary>BrokerError_NotAuthenticated</summary>
        BrokerError_NotAuthenticated,
        /// <summary>BrokerError_NotEntitled</summary>
        BrokerError_NotEntitled,
        /// <summary>BrokerError_UnsupportedVersion</summary>
        BrokerError_UnsupportedVersion,
        /// <summary>BrokerWarning_RestrictedClientVersion</summary>
        BrokerWarning_RestrictedClientVersion,
        /// <summary>BrokerError_NotInCompliance</summary>
        BrokerError_NotInCompliance,
        /// <summary> Chrome UI warning </summary>
        Error_Warning,
        /// <summary> Chrome UI error </summary>
        Error_General,
        /// <summary> Error monitor within the code mode </summary>
        Error_Code_Monitor,
        /// <summary>Usb device is connected</summary>
        UsbConnected,
        /// <summary>Usb device is disconnected</summary>
        UsbDisconnected,
        /// <summary>Usb device error</summary>
        UsbError,
        /// <summary>Certificate error</summary>
        CertificateError,
        /// <summary>Krypton tunnel general error</summary>
        Tunnel_General_Error,
        /// <summary>Krypton tunnel is disconnected</summary>
        Tunnel_Disconnected,
        /// <summary>Krypton tunnel got interrupted due to network changes</summary>
        Tunnel_Network_Interrupted,
        /// <summary>Krypton tunnel encountered socket errors</summary>
        Tunnel_Socket_Error,
        /// <summary>Krypton tunnel failed to establish the connection</summary>
        Tunnel_Establish_Connection_Failed,
        /// <summary>Krypton tunnel reconnect is disallowed</summary>
        Tunnel_Reconnect_Disallowed,
        /// <summary>ShowAppSignInWindow</summary>
        ShowAppSignInWindow,
        /// <summary>PartnerApp launch protocol.</summary>
        PartnerApp_Launch,
        /// <summary>Event to let partner app close their window.</summary>
        PartnerApp_Shutdown_Client,
        /// <summary>Mouse Grab state is changed.</summary>
        GrabStateChanged,
        /// <summary>Hooked hot key is pressed</summary>
        HookedHotKeyPressed,
        /// <summary>Relative mouse status changed</summary>
        RelativeMouseStatusChanged,
        /// <summary>Storage drive is connected</summary>
        StorageDriveConnected,
        /// <summary>Storage drive is disconnected</summary>
        StorageDriveDisconnected,
        /// <summary>Storage drive connect error</summary>
        StorageDriveConnectError,
        /// <summary>Storage drive disconnect error</summary>
        StorageDriveDisconnectError,
        /// <summary>Network Quality Updated</summary>
        NetworkQualityUpdated,
        /// <summary>Screen Capture Function Ready</summary>
        ScreenCaptureFunctionReady,
        /// <summary>Fileinstall parsing success</summary>
        FileInstallInfoAllReady,
        /// <summary>FileInstall Done</summary>
        FileInstallDone,
        /// <summary>FileInstall All Done</summary>
        FileInstallAllDone,
        /// <summary>Network Quality Setting Enable Display Updated</summary>
        NetworkQualitySettingEnableDisplayUpdate,
        /// <summary>Network Quality Setting Interval Updated.</summary>
        NetworkQualitySettingIntervalUpdate,
        /// <summary>create a new pair of public and private keys used to generate fido2 assertions</summary>
        Fido2MakeCredential,
        /// <summary>sign the assertion with a previously generated private key for fido2</summary>
        Fido2GetAssertion,
        /// <summary>PIN needed to create a new credential.</summary>
        Fido2GetPinCode,
        /// <summary>FIDO2 device not inserted.</summary>
        Fido2DeviceNeedInsert,
        /// <summary>FIDO2 device need re-insert.</summary>
        Fido2DeviceNeedReinsert,
        /// <summary>FIDO2 device reset before please.</summary>
        Fido2DeviceNeedReset,
        /// <summary>FIDO2 register failed.</summary>
        Fido2UserRegFailed,
        /// <summary>FIDO2 authenticate failed.</summary>
        Fido2UserAuthFailed,
        /// <summary>FIDO2 set PIN code.</summary>
        Fido2SetPinCode,
        /// <summary> FIDO2 set PIN success.</summary>
        Fido2SetPinSuccess,
        /// <summary> FIDO2 select credential.</summary>
        Fido2SelectCredential,
        /// <summary>FIDO2 close.</summary>
        Fido2Close,
        /// <summary>App windows count changed</summary>
        AppWindowCountChanged,
        /// <summary>network validation failed</summary>
        NetworkValidationFailed,
        /// <summary>Launch failed because of required update</summary>
        LaunchFailed_WithErrorAndUpdateInfo,
        /// <summary>Network is up</summary>
        NetworkRecovered,
        /// <summary>Network is down</summary>
        NetworkLost,
        /// <summary>Resuming from wake up progress</summary>
        ResumingFromWakeUpProgress,
        /// <summary>Resuming from wake up warning</summary>
        ResumingFromWakeUpWarning,
        /// <summary>Resuming from wake up prepare to launch the session</summary>
        ResumingFromWakeUpPrepareLaunch,
        /// <summary>Resuming from wake up session unlocked by IWA(Desktop) or Native OAuth(Session) login after wake up</summary>
        ResumingFromWakeUpSSOUnLocked,
        /// <summary>Resuming from wake up hide info bar on the splash window</summary>
        ResumingFromWakeUpHideInfoBar,
        /// <summary>IWA(Desktop) or Native OAuth(Session) login to resume from wake up</summary>
        TrueSSOUnlockSamlAuthn,
        /// <summary>remote view settled</summary>
        RemoteViewSettled,
        /// <summary>Remoteable Applications Loaded</summary>
        RemoteApplicationsLoaded,
        /// <summary>Keep this item last.</summary>
        Last
    }

    /// <summary>Type of the hz event delegate.</summary>
    delegate void HorizonEventDelegate(
        HorizonEvent hzEvent,
        IntPtr args,
        IntPtr userData);
}
