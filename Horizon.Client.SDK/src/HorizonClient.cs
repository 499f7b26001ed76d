using System.Runtime.InteropServices;
using Horizon.Client.SDK.NativeApi;

namespace Horizon.Client.SDK;

/// <summary>
/// The engine for the whole program: settings are pushed before Run, which starts the engine loop.
/// Properties without an engine counterpart keep their value here.
/// </summary>
public class HorizonClient : IHorizonClient
{
    private HorizonDispatcher? dispatcher;
    private bool disableOnlineRevocationCheck;
    private bool strictCertRevocationCheck;
    private string benitServerConnectionMode = string.Empty;
    private uint benitServerTcpConnectCount;
    private uint benitServerUdpSendCount;
    private bool usbVirtualChannelEnabled;
    private string localizedMessageDomain = string.Empty;
    private string localizedMessagePath = string.Empty;
    private bool eventBasedScrollingEnabled;
    private uint blastCloseTimeoutMsec;
    private uint forceUnityTimeout;

    public event HorizonEventHandler ShutdownClient;

    public bool AllowDataSharing { set => HzClient.SetAllowDataSharing(value); }

    public bool LaunchedByPartnerAPI { get; }

    public bool NoRenvivanAddins { get; set; }

    public bool HardwareSupportsHEVC => HzClient.GetHardwareSupportsHEVC();

    public bool HardwareSupportsHEVCYUV444 => HzClient.GetHardwareSupportsHEVCYUV444();

    public bool HardwareSupportsHEVCHDR => HzClient.GetHardwareSupportsHEVCHDR();

    public bool HardwareSupportsAV1 => HzClient.GetHardwareSupportsAV1();

    public HorizonCertificateMode CertificateMode { set => HzClient.SetCertificateMode(value); }

    public HorizonProtocolCertificateMode ProtocolCertificateMode { set => HzClient.SetSecondaryCertMode(value); }

    public bool EnableFIPSMode
    {
        get => HzClient.IsFIPSModeEnabled();
        set => HzClient.SetFIPSModeEnabled(value);
    }

    public HorizonServiceStatus HznProtectServiceStatus => HzClient.GetHznProtectServiceStatus();

    public bool HznProtectServiceEnabled
    {
        get => HzClient.IsHznProtectServiceEnabled();
        set => HzClient.SetHznProtectServiceEnabled(value);
    }

    public bool HznProtectMyselfProtected => HzClient.IsHznProtectMyselfProtected();

    public bool HznProtectSupported => HzClient.IsHznProtectSupported();

    public bool CodeDownloadV2Supported { get; set; }

    public bool DisableOnlineRevocationCheck
    {
        get => disableOnlineRevocationCheck;
        set => HzClient.DisableOnlineRevocationCheck(disableOnlineRevocationCheck = value);
    }

    public bool StrictCertRevocationCheck
    {
        get => strictCertRevocationCheck;
        set => HzClient.SetStrictCertRevocationCheck(strictCertRevocationCheck = value);
    }

    public HorizonTlsVerRange TlsVerRange { set => HzClient.SetTlsVerRange(value); }

    public string CipherString { set => HzClient.SetCipherString(value); }

    public string CipherSuites { set => HzClient.SetCipherSuites(value); }

    public string SSLSignatureAlgorithms { set => HzClient.SetSignatureAlgorithms(value); }

    public string SSLSupportedGroups { set => HzClient.SetSupportedGroups(value); }

    public uint GlobalMaxDumpCount { get; set; }

    public string GlobalDumpType { get; set; }

    public string BENITServerConnectionMode
    {
        get => benitServerConnectionMode;
        set => HzClient.SetBENITServerConnectionMode(benitServerConnectionMode = value);
    }

    public uint BENITServerTcpConnectCount
    {
        get => benitServerTcpConnectCount;
        set => HzClient.SetBENITServerTcpConnectCount(benitServerTcpConnectCount = value);
    }

    public uint BENITServerUdpSendCount
    {
        get => benitServerUdpSendCount;
        set => HzClient.SetBENITServerUdpSendCount(benitServerUdpSendCount = value);
    }

    public string TunnelProxyBypassList { get; set; }

    public uint ProxyFailoverPingTimeoutSec { get; set; }

    public string IpProtocolUsage { set => HzClient.SetIpProtocolUsage(value); }

    public string[] ServersTrustedForCreds
    {
        set
        {
            // The engine copies the list during the call, so it is freed right after.
            using var list = new HorizonStringList(value);
            HzClient.SetServersTrustedForCreds(list.Handle);
        }
    }

    public bool ClientInfoSkipMachineDNEnabled { set => HzClient.SetClientInfoSkipMachineDN(value); }

    public bool EnforceECDH { get; set; }

    public bool CodeDownloadSupported { get; set; }

    public bool ComplianceCheckSupported { get; set; }

    public bool CodeMonitor { set => HzClient.SetCodeMonitor(value); }

    public bool FoldersSupported { set => HzClient.SetClientSupportFolders(value); }

    public bool CanDisableAVBuffering { set => HzClient.SetCanDisableAVBuffering(value); }

    public bool UsbVirtualChannelEnabled
    {
        get => usbVirtualChannelEnabled;
        set => HzClient.SetUsbVirtualChannelEnabled(usbVirtualChannelEnabled = value);
    }

    public string[] DeniedMacAddressList
    {
        set
        {
            using var list = new HorizonStringList(value);
            HzClient.SetDeniedMacAddressList(list.Handle);
        }
    }

    public string LocalizedMessageDomain
    {
        get => localizedMessageDomain;
        set => HzClient.SetLocalizedMessageDomain(localizedMessageDomain = value);
    }

    public string LocalizedMessagePath
    {
        get => localizedMessagePath;
        set => HzClient.SetLocalizedMessagePath(localizedMessagePath = value);
    }

    public string DesktopIcon { get; set; }

    public string Windows365DesktopIcon { get; set; }

    public string ApplicationIcon { get; set; }

    public string VirtualChannelDLLs { get; set; }

    public bool NoTSCAddins { get; set; }

    public bool EnableDamageOverlays { get; set; }

    public bool EnableMoveDrivenHostDrag { get; set; }

    public bool EnableTitlebarHostDrag { get; set; }

    public bool EnableOptimizedWindowResize { get; set; }

    public bool EnableNotificationAreaRedirection { get; set; }

    public bool EnableAeroPeek { get; set; }

    public bool ForceFloatingLanguageBarOff { get; set; }

    public bool GHIMessagesOverMKSControl
    {
        get => HzClient.IsGHIMessagesOverMKSControl();
        set => HzClient.SetGHIMessagesOverMKSControl(value);
    }

    public bool AlwaysRespectTopMostWindowStyle { get; set; }

    public bool RefreshDesktopIcons { get; set; }

    public bool AllowConvertNormalWindowToMenu { get; set; }

    public bool EnableHighQualityTaskbarIcons { get; set; }

    public bool PrinterRedirEnabled { set => HzClient.SetPrinterRedirect(value); }

    public bool EventBasedScrollingEnabled
    {
        get => eventBasedScrollingEnabled;
        set => HzClient.SetEventBasedScrollingEnabled(eventBasedScrollingEnabled = value);
    }

    public bool EnableSoftKeypad { get; set; }

    public string EnableWindowOptimizations { get; set; }

    public uint MouseMoveMaxLatencyMsec { get; set; }

    public bool AllowSplitMKSWindow
    {
        get => HzClient.IsSplitMKSWindowAllowed();
        set => HzClient.SetSplitMKSWindowAllowed(value);
    }

    public bool AllowClientBlastCodec { set => HzClient.SetClientBlastCodecAllowed(value); }

    public bool AllowClientH264 { set => HzClient.SetClientH264Allowed(value); }

    public bool AllowClientH264YUV444 { set => HzClient.SetClientH264YUV444Allowed(value); }

    public bool AllowClientHEVC { set => HzClient.SetClientHEVCAllowed(value); }

    public bool AllowClientHEVCYUV444 { set => HzClient.SetClientHEVCYUV444Allowed(value); }

    public bool AllowClientHDR { get; set; }

    public bool AllowClientAV1 { set => HzClient.SetClientAV1Allowed(value); }

    public string DecodeCapsProbingMode { get; set; }

    public uint DecoderImageCacheSize { get; set; }

    public bool BlastAllowProxy { set => HzClient.SetBlastAllowProxy(value); }

    public uint BlastCloseTimeoutMsec
    {
        get => blastCloseTimeoutMsec;
        set => HzClient.SetBlastCloseTimeoutMsec(blastCloseTimeoutMsec = value);
    }

    public Action<bool> PartnerAppShutDownClient { get; set; }

    public bool LoginScreenLongevityEnabled { set => HzClient.SetLoginScreenLongevityEnabled(value); }

    public bool AllowSyncResolutionDpiToServer { get; set; }

    public bool EnableExternalDeployment { set => HzClient.SetExternalDeploymentEnabled(value); }

    public bool ForceUnityPaused { set => HzClient.SetForceUnityPaused(value); }

    public uint ForceUnityTimeout
    {
        get => forceUnityTimeout;
        set => HzClient.SetUnityModeTimeout(forceUnityTimeout = value);
    }

    public bool RunCodeAsSystem { set => HzClient.SetRunCodeAsSystem(value); }

    public string ClientType => HzClient.GetClientType();

    public string ProductVersion => HzClient.GetProductVersion();

    public IEnumerable<HorizonRtavDeviceInfo> RtavWebcamList => ReadRtavDevices(HzClient.GetRtavWebcamList());

    public IEnumerable<HorizonRtavDeviceInfo> RtavMicrophoneList => ReadRtavDevices(HzClient.GetRtavMicrophoneList());

    public HorizonRtavDeviceInfo RtavPreferredMicrophone
    {
        get => ReadRtavDevice(HzClient.GetRtavPreferredMicrophone());
        set => SetRtavDevice(HzClient.GetRtavMicrophoneList(), value, HzClient.SetRtavPreferredMicrophone);
    }

    public HorizonRtavDeviceInfo RtavPreferredWebcam
    {
        get => ReadRtavDevice(HzClient.GetRtavPreferredWebcam());
        set => SetRtavDevice(HzClient.GetRtavWebcamList(), value, HzClient.SetRtavPreferredWebcam);
    }

    public HorizonRtavDeviceOption RtavMicrophoneOption
    {
        get => HzClient.GetMicrophoneDeviceOption();
        set => HzClient.SetMicrophoneDeviceOption(value);
    }

    public IEnumerable<HorizonAudioOutDeviceInfo> AudioOutDeviceList => ReadAudioOutDevices(HzClient.GetAudioOutDeviceList());

    public IEnumerable<HorizonAudioOutDeviceInfo> AudioOutPreferredDeviceList
    {
        get => ReadAudioOutDevices(HzClient.GetAudioOutPreferredDeviceList());
        set
        {
            // Each device goes to the engine as { const char* guid; const char* description; }
            // in an HzList; the engine copies them during the call.
            var allocations = new List<nint>();
            nint list = IntPtr.Zero;
            try
            {
                foreach (var device in value)
                {
                    var item = Marshal.AllocCoTaskMem(2 * IntPtr.Size);
                    allocations.Add(item);
                    var guid = Marshal.StringToCoTaskMemUTF8(device.Guid);
                    var description = Marshal.StringToCoTaskMemUTF8(device.Description);
                    allocations.Add(guid);
                    allocations.Add(description);
                    Marshal.WriteIntPtr(item, guid);
                    Marshal.WriteIntPtr(item, IntPtr.Size, description);
                    list = HzList.Append(list, item);
                }
                HzClient.SetAudioOutPreferredDeviceList(list);
            }
            finally
            {
                foreach (var allocation in allocations)
                {
                    Marshal.FreeCoTaskMem(allocation);
                }
            }
        }
    }

    public HorizonAudioOutDeviceOption AudioOutDeviceSelectOption
    {
        get => HzClient.GetAudioOutDeviceSelectOption();
        set => HzClient.SetAudioOutDeviceSelectOption(value);
    }

    public IEnumerable<HorizonPrinterDeviceInfo> PrinterDeviceList
    {
        get
        {
            using var list = new HorizonList(HzClient.GetPrintersForRedirect(), HzPrinterInfo.FreeList);
            return list.Select(printer => new HorizonPrinterDeviceInfo
            {
                Name = HzPrinterInfo.GetName(printer),
                IsDefault = HzPrinterInfo.IsDefault(printer),
                IsSelected = HzPrinterInfo.IsSelected(printer),
            }).ToList();
        }
        set
        {
            // The engine's printers are marked selected by name, then handed back.
            var selected = value.Where(printer => printer.IsSelected).Select(printer => printer.Name).ToHashSet();
            using var list = new HorizonList(HzClient.GetPrintersForRedirect(), HzPrinterInfo.FreeList);
            foreach (var printer in list)
            {
                HzPrinterInfo.SetSelected(printer, selected.Contains(HzPrinterInfo.GetName(printer)));
            }
            HzClient.SetPrintersForRedirect(list.Handle);
        }
    }

    public HorizonPrinterRedirOption PrinterRedirOption
    {
        get => HzClient.GetPrinterRedirectOption();
        set => HzClient.SetPrinterRedirectOption(value);
    }

    public bool WindowsHelloForBusinessCredentialsDisabled { set => HzClient.SetWindowsHelloForBusinessCredentialsDisabled(value); }

    public bool BlastDynamicPathSupported { set => HzClient.SetBlastDynamicPathAllowed(value); }

    public void SetupLogger(HorizonLogLevel minLevel, int maxDebugLogs, HorizonLogHandler logHandler)
    {
        HorizonLog.Setup(minLevel, maxDebugLogs, logHandler);
    }

    public bool Run(IHorizonUIThread uiThread)
    {
        if (!HzClient.Init(uiThread.Locale))
        {
            HorizonLog.Error("The engine failed to initialize.");
            return false;
        }
        dispatcher = HorizonDispatcher.Start(uiThread);
        return true;
    }

    public void Shutdown()
    {
        if (dispatcher is null)
        {
            return;
        }
        dispatcher.Stop();
        dispatcher = null;
        HzClient.Exit();
        HorizonLog.Teardown();
        ShutdownClient?.Invoke();
    }

    public bool CanAzureActiveDirectoryLogin() => HzClient.GetCanAzureActiveDirectoryLogin();

    public bool CanLoginAsCurrentUser() => HzClient.GetCanLogInAsCurrentUser();

    public void ExecuteOnDispatcherThread(Action action)
    {
        HorizonDispatcher.Current.InvokeAsync(action);
    }

    /// <summary>
    /// A device the engine names is one to prefer, so it carries the Preferred option (the All and Default entries carry theirs).
    /// </summary>
    private static List<HorizonRtavDeviceInfo> ReadRtavDevices(nint native)
    {
        using var list = new HorizonList(native, HzRtavDeviceInfo.FreeList);
        return list.Select(device => new HorizonRtavDeviceInfo(HzRtavDeviceInfo.GetId(device), HzRtavDeviceInfo.GetName(device), HorizonRtavDeviceOption.Preferred)).ToList();
    }

    private static HorizonRtavDeviceInfo ReadRtavDevice(nint device)
    {
        if (device == IntPtr.Zero)
        {
            return null;
        }
        var info = new HorizonRtavDeviceInfo(HzRtavDeviceInfo.GetId(device), HzRtavDeviceInfo.GetName(device), HorizonRtavDeviceOption.Preferred);
        HzRtavDeviceInfo.Free(device);
        return info;
    }

    /// <summary>
    /// The engine knows its own devices only, so the preferred one is picked from its list by id.
    /// </summary>
    private static void SetRtavDevice(nint native, HorizonRtavDeviceInfo value, Action<nint> set)
    {
        using var list = new HorizonList(native, HzRtavDeviceInfo.FreeList);
        set(list.FirstOrDefault(device => value is not null && HzRtavDeviceInfo.GetId(device) == value.Id));
    }

    /// <summary>
    /// The audio lists belong to the engine; each item is { const char* guid; const char* description; }.
    /// </summary>
    private static List<HorizonAudioOutDeviceInfo> ReadAudioOutDevices(nint list)
    {
        var count = HzList.Length(list);
        var devices = new List<HorizonAudioOutDeviceInfo>(count);
        for (var i = 0; i < count; i++)
        {
            var item = HzList.GetData(list, i);
            devices.Add(new HorizonAudioOutDeviceInfo(
                Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(item)),
                Marshal.PtrToStringUTF8(Marshal.ReadIntPtr(item, IntPtr.Size))));
        }
        return devices;
    }
}
