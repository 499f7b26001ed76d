using System;
using System.Collections.Generic;

namespace Horizon.Client.SDK
{
    ///<summary>
    /// An application that starts up and runs as long as the client is running.
    ///</summary>
    public interface IHorizonClient
    {
        ///<summary>Triggers when the horizon client has been shutdown.</summary>
        event HorizonEventHandler ShutdownClient;

        ///<summary>
        /// Enables user data and settings to be shared between third party virtual appliances and partner applications,
        ///</summary>
        bool AllowDataSharing { set; }

        ///<summary>
        /// Indicates whether the session was launched by partner API.
        ///</summary>
        bool LaunchedByPartnerAPI { get; }

        ///<summary>
        /// Disable loading internal COM add-ins.
        ///</summary>
        bool NoRenvivanAddins { get; set; }

        ///<summary>
        /// Checks if the device is installed HEVC driver.
        ///</summary>
        bool HardwareSupportsHEVC { get; }

        ///<summary>
        /// Checks if the device is installed HEVC driver which supports HEVC decoding for YUV444 mode.
        ///</summary>
        bool HardwareSupportsHEVCYUV444 { get; }

        ///<summary>
        /// Checks if the device is installed HEVC driver which supports HEVC decoding for HDR.
        ///</summary>
        bool HardwareSupportsHEVCHDR { get; }

        ///<summary>
        /// Indicates whether AV1 decoding is supported on the client device.
        ///</summary>
        bool HardwareSupportsAV1 { get; }

        /// <summary>
        /// Certificate connection checking mode.
        /// </summary>
        HorizonCertificateMode CertificateMode { set; }

        ///<summary>
        /// Protocol connection certificate checking mode.
        ///</summary>
        HorizonProtocolCertificateMode ProtocolCertificateMode { set; }

        /// <summary>
        /// Enable FIPS compliant mode.
        /// </summary>
        bool EnableFIPSMode { get; set; }

        ///<summary>Gets the status of the Renvivan Protect service.</summary>
        HorizonServiceStatus HznProtectServiceStatus { get; }

        ///<summary>
        /// Enable or disable Renvivan Protect service.
        ///</summary>
        bool HznProtectServiceEnabled { set; get; }

        ///<summary>
        /// Indicates whether the system is protected by Renvivan Protect.
        ///</summary>
        bool HznProtectMyselfProtected { get; }

        ///<summary>
        /// Indicates whether Renvivan Protect is supported.
        ///</summary>
        bool HznProtectSupported { get; }

        /// <summary>
        /// Client code download with new formatted Eula version 
        /// </summary>
        bool CodeDownloadV2Supported { get; set; }

        /// <summary>
        /// If enabled, the online revocation check is disabled.
        /// </summary>
        bool DisableOnlineRevocationCheck { get; set; }

        /// <summary>
        /// Performs strict RFC5280 compliant revocation checks when clients are configured to follow CRL or OCSP.
        /// </summary>
        bool StrictCertRevocationCheck { get; set; }

        /// <summary>
        /// Configure the client SSL/TLS version range
        /// This value will overwrite the setting from CS.
        /// </summary>
        HorizonTlsVerRange TlsVerRange { set; }

        /// <summary>
        /// Configure custom cipher list.
        /// </summary>
        string CipherString { set; }

        /// <summary>
        /// Configure custom cipher for TLSv1.3, the value format is documented on https://www.openssl.org/docs/manmaster/man1/ciphers.html#TLS-v1.3-cipher-suites
        /// Usually, TLS_AES_256_GCM_SHA384, TLS_CHACHA20_POLY1305_SHA256 and TLS_AES_128_GCM_SHA256 are provided.
        /// </summary>
        string CipherSuites { set; }

        /// <summary>
        /// Configure the client ssl signature algorithms
        /// 
        /// This parameter is not defined on the Horizon Server GPO.
        /// Example: "rsa_pss_rsae_sha256:rsa_pkcs1_sha256:rsa_pss_rsae_sha384:rsa_pkcs1_sha384:rsa_pss_rsae_sha512:rsa_pkcs1_sha512"
        /// </summary>
        string SSLSignatureAlgorithms { set; }

        /// <summary>
        /// Configure the client default supported group to mitigate the SSl slow handshake issue because of Kyber.
        /// 
        /// This parameter is not defined in Horizon Server GPO.
        /// Example: "P-521:P-384:P-256:X25519:MLKEM1024:ffdhe2048:ffdhe3072:ffdhe4096"
        /// </summary>
        string SSLSupportedGroups { set; }

        ///<summary>
        /// The maximum number of crash dump allowed within one day.
        ///</summary>
        uint GlobalMaxDumpCount { get; set; }

        ///<summary>
        /// The current crash dump type.
        ///</summary>
        string GlobalDumpType { get; set; }

        ///<summary>
        /// Configure the connection mode of agent twin server.
        ///</summary>
        string BENITServerConnectionMode { get; set; }

        ///<summary>
        /// peconnection.benitservertcpconnectcount
        ///</summary>
        uint BENITServerTcpConnectCount { get; set; }

        ///<summary>
        /// peconnection.benitserverudpsendcount
        ///</summary>
        uint BENITServerUdpSendCount { get; set; }

        ///<summary>
        /// Set proxy bypass filter list for tunnel.
        ///</summary>
        string TunnelProxyBypassList { get; set; }

        ///<summary>
        /// Tunnel.Proxy.Failover.Timeout.
        ///</summary>
        uint ProxyFailoverPingTimeoutSec { get; set; }

        ///<summary>
        /// Configures the client to connect to an IPv6-capable server.
        /// When localWinSock.useIpVersion is 2 and protocol version is Blast, PCoIP, or horizon tunnel,
        /// the client connects to IPv6 address that is received from broker. Otherwise, IPv4 address is used.
        ///</summary>
        string IpProtocolUsage { set; }

        ///<summary>
        /// Servers trusted for credentials.
        ///</summary>
        string[] ServersTrustedForCreds { set; }

        ///<summary>
        /// Client info enable or disable skip machine dn.
        ///</summary>
        bool ClientInfoSkipMachineDNEnabled { set; }

        ///<summary>
        /// Connection to agent should enforce ECDH.
        ///</summary>
        bool EnforceECDH { get; set; }

        ///<summary>
        /// Codedownload box.
        ///</summary>
        bool CodeDownloadSupported { get; set; }

        /// <summary>
        /// Compliance check support.
        /// </summary>
        bool ComplianceCheckSupported { get; set; }

        ///<summary>
        /// Code monitor.
        ///</summary>
        bool CodeMonitor { set; }

        /// <summary>
        /// Enable/disable folder redirection.
        /// </summary>
        bool FoldersSupported { set; }

        /// <summary>
        /// Opt-in AV buffering feature.
        /// true = allow client to disable AV buffering
        /// false = enforce use of AV buffering in client
        /// </summary>
        bool CanDisableAVBuffering { set; }

        ///<summary>
        /// Enable USB device redirection.
        ///</summary>
        bool UsbVirtualChannelEnabled { get; set; }

        ///<summary>
        /// Deny client to use USB from the specify MAC addresses of the remote system.
        ///</summary>
        string[] DeniedMacAddressList { set; }

        /// <summary>
        /// Localization domain name.
        /// </summary>
        string LocalizedMessageDomain { get; set; }

        /// <summary>
        /// Localization directory path.
        /// Directory specified by this string will be added into search path for
        /// finding translation str_XX.dll for different locales.
        /// </summary>
        string LocalizedMessagePath { get; set; }

        /// <summary>
        /// Desktop icon path.
        /// </summary>
        string DesktopIcon { get; set; }

        /// <summary>
        /// Windows365 Desktop icon path.
        /// </summary>
        string Windows365DesktopIcon { get; set; }

        /// <summary>
        /// Application icon path.
        /// </summary>
        string ApplicationIcon { get; set; }

        /// <summary>
        /// Include the specified dlls into virtual channel.
        /// </summary>
        string VirtualChannelDLLs { get; set; }

        /// <summary>
        /// Disable loading any TSC add-ins as we don’t support those. Env variable can override this value.
        /// </summary>
        bool NoTSCAddins { get; set; }

        ///<summary>
        /// To disable show torn out windows overlay.
        ///</summary>
        bool EnableDamageOverlays { get; set; }

        ///<summary>
        /// Enable host window to respond to move trigged by client.
        ///</summary>
        bool EnableMoveDrivenHostDrag { get; set; }

        ///<summary>
        /// Enable move control message from title bar.
        ///</summary>
        bool EnableTitlebarHostDrag { get; set; }

        ///<summary>
        /// In a window mode, it does not decode frames that are outside the client area.
        ///</summary>
        bool EnableOptimizedWindowResize { get; set; }

        ///<summary>
        /// Mirror system tray/notification area messages to remote tray area.
        ///</summary>
        bool EnableNotificationAreaRedirection { get; set; }

        ///<summary>
        /// Aero Peek, this is supported by blast only.
        ///</summary>
        bool EnableAeroPeek { get; set; }

        ///<summary>
        /// Force floating language bar off.
        ///</summary>
        bool ForceFloatingLanguageBarOff { get; set; }

        ///<summary>
        /// Enables many existing control messages to be sent over the friendly “GHI control-messaging protocol”.
        ///</summary>
        bool GHIMessagesOverMKSControl { get; set; }

        ///<summary>
        /// Host window style. torn out/keep on top style.
        ///</summary>
        bool AlwaysRespectTopMostWindowStyle { get; set; }

        ///<summary>
        /// Refresh desktop icons.
        ///</summary>
        bool RefreshDesktopIcons { get; set; }

        ///<summary>
        /// Enable convert host normal window into KFI menu.
        ///</summary>
        bool AllowConvertNormalWindowToMenu { get; set; }

        ///<summary>
        /// Enable higher resolution taskbar icons.
        ///</summary>
        bool EnableHighQualityTaskbarIcons { get; set; }

        ///<summary>
        /// Enable network printer redirection.
        ///</summary>
        bool PrinterRedirEnabled { set; }

        ///<summary>
        /// Specifies whether to enable event based smooth scrolling.
        ///</summary>
        bool EventBasedScrollingEnabled { get; set; }

        ///<summary>
        /// Enable soft keypad.
        ///</summary>
        bool EnableSoftKeypad { get; set; }

        ///<summary>
        /// Enable window optimizations for window device.
        ///</summary>
        string EnableWindowOptimizations { get; set; }

        ///<summary>
        /// Mouse move max latency in millisecond.
        ///</summary>
        uint MouseMoveMaxLatencyMsec { get; set; }

        /// <summary>
        /// Enables the use of multiple windows in MKS.
        /// </summary>
        bool AllowSplitMKSWindow { get; set; }

        ///<summary>
        /// The policy to allow or deny client to use codec version 1.0.
        ///</summary>
        bool AllowClientBlastCodec { set; }

        ///<summary>
        /// The policy to allow or deny client to use H.264 encoding for GUI content of a desktop.
        ///</summary>
        bool AllowClientH264 { set; }
        
        ///<summary>
        /// The policy to allow or deny client to use codec H.264 YUV444.
        ///</summary>
        bool AllowClientH264YUV444 { set; }

		/// <summary>
        /// The policy to allow or deny client to HEVC encoding for GUI content of a desktop.
        /// true - force return false.
        /// false - query from Windows OS.
        /// </summary>
        bool AllowClientHEVC { set; }

        ///<summary>
        /// The policy to allow or deny client to use codec HEVC YUV444.
        ///</summary>
        bool AllowClientHEVCYUV444 { set; }

        ///<summary>
        /// The policy to allow or deny client to use codec HEVC HDR.
        ///</summary>
        bool AllowClientHDR { get; set; }

        ///<summary>
        /// Allow or deny use AV1 codec(hardware or software).
        ///</summary>
        bool AllowClientAV1 { set; }

        ///<summary>
        /// Set decode capabilities probing test mode used to enable that a sample is decoded to probing decoder capabilities.
        ///</summary>
        string DecodeCapsProbingMode { get; set; }

        /// <summary>
        /// Decoder image cache size.
        /// </summary>
        uint DecoderImageCacheSize { get; set; }

        ///<summary>
        /// Configures the client to connect to secure tunnel with a proxy server.
        ///</summary>
        bool BlastAllowProxy { set; }

        /// <summary>
        /// The timeout value used to close gracefully Blast TLS and TCP connections.
        /// </summary>
        uint BlastCloseTimeoutMsec { get; set; }

        /// <summary>
        /// pcoipclient initiative to send close protocol message to partner client.
        /// </summary>
        Action<bool> PartnerAppShutDownClient { get; set; }

        /// <summary>
        /// Run the login screen as a long running session which disables the SSO launch period and never restarts.
        /// </summary>
        bool LoginScreenLongevityEnabled { set; }

        /// <summary>
        /// if should automatically send client dpi to agent when change display resolution.
        /// </summary>
        bool AllowSyncResolutionDpiToServer { get; set; }

        /// <summary>
        /// identification for UCC manager.
        /// </summary>
        bool EnableExternalDeployment { set; }

        /// <summary>
        /// forces pause
        /// </summary>
        bool ForceUnityPaused { set; }

        /// <summary>
        /// force pause timeout in milliseconds
        /// </summary>
        uint ForceUnityTimeout { get; set; }

        /// <summary>
        /// Allows remote code to be run as the system user if the client is running as such.
        /// </summary>
        bool RunCodeAsSystem { set; }

        /// <summary>
        /// Client platform.
        /// </summary>
        string ClientType { get; }

        /// <summary>
        /// Version of client product.
        /// </summary>
        string ProductVersion { get; }

        /// <summary>
        /// Camera device list.
        /// </summary>
        IEnumerable<HorizonRtavDeviceInfo> RtavWebcamList { get; }

        /// <summary>
        /// Microphone device list.
        /// </summary>
        IEnumerable<HorizonRtavDeviceInfo> RtavMicrophoneList { get; }

        /// <summary>
        /// Specify internal microphone.
        /// </summary>
        HorizonRtavDeviceInfo RtavPreferredMicrophone { get; set; }

        /// <summary>
        /// Specify internal camera.
        /// </summary>
        HorizonRtavDeviceInfo RtavPreferredWebcam { get; set; }

        /// <summary>
        /// Enum value to determine if we should use default or all rtav microphones. If all then, the server side will handle overriding the default value.
        /// </summary>
        HorizonRtavDeviceOption RtavMicrophoneOption { get;  set; }

        /// <summary>
        /// Get the list of audio out(playback) devices.
        /// </summary>
        IEnumerable<HorizonAudioOutDeviceInfo> AudioOutDeviceList { get; }

        /// <summary>
        /// Get and set the list of audio out(playback) devices.
        /// </summary>
        IEnumerable<HorizonAudioOutDeviceInfo> AudioOutPreferredDeviceList { get; set; }

        /// <summary>
        /// Enum value to determine if we should use default or all audio out devices.
        /// </summary>
        HorizonAudioOutDeviceOption AudioOutDeviceSelectOption { get;  set; }

        /// <summary>
        /// The printer device list.
        /// </summary>
        IEnumerable<HorizonPrinterDeviceInfo> PrinterDeviceList { get; set; }

        /// <summary>
        /// Specify an option of redirection.
        /// </summary>
        HorizonPrinterRedirOption PrinterRedirOption { get; set; }

        /// <summary>
        /// Disable windows hello for startup.
        /// </summary>
        bool WindowsHelloForBusinessCredentialsDisabled { set; }

        /// <summary>
        /// Initializes the messaging interface used by log files in the SDK.
        /// </summary>
        /// <param name="minLevel">Minimum log level.</param>
        /// <param name="maxDebugLogs">Number of maximum debug logs to be enabled.</param>
        /// <param name="logHandler">Log handler.</param>
        void SetupLogger(HorizonLogLevel minLevel, int maxDebugLogs, HorizonLogHandler logHandler);

        /// <summary>
        /// Runs the application.
        /// </summary>
        bool Run(IHorizonUIThread uiThread);

        /// <summary>
        /// Shutdowns the application.
        /// </summary>
		void Shutdown();

        /// <summary>
        /// Verify if the environment policies allow to login with Microsoft Azure Active Directory credentials.
        /// </summary>
        bool CanAzureActiveDirectoryLogin();

        ///<summary>
        /// Verify if the environment policies allow to login as current user.
        ///</summary>
        bool CanLoginAsCurrentUser();

        ///<summary>
        /// Enable/Disable Blast DynamicPath support.
        ///</summary>
        bool BlastDynamicPathSupported { set; }

        /// <summary>
        /// Executes a specified action on main thread dispatcher
        /// </summary>
        /// <param name="action">The action to execute.</param>
        void ExecuteOnDispatcherThread(Action action);
    }
}
