/*
 * Carries the application's group policies, user preferences and log settings over to the SDK
 * client, and exposes a thin set of read and write properties on top of that client. Initialize
 * drives the setup in order. It sends SDK log output to the logger factory, writes policy values
 * onto the SDK client, and runs the SSL and display/codec helpers. It then starts the engine with
 * Init, and only when that succeeds applies icons, feature flags, add-in settings and the partner
 * shutdown handler. Wherever a policy has a value, it overrides the matching user preference or
 * engine default. Uninitialize exits the SDK client and then its logger.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using EvteTo.Horizon.Client.SdkExtensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Localization;
using Microsoft.Win32;
using Prism.Events;
using EvteTo.Horizon.Client.Contracts;
using EvteTo.Horizon.Client.Contracts.Preferences;
using EvteTo.Horizon.Client.Events;
using EvteTo.Horizon.Client.Extensions;
using EvteTo.Horizon.Client.SDK;

namespace EvteTo.Horizon.Client.Models.Services
{
	public class ClientService : IClientService
	{
		private readonly IApplication app;
		private readonly IHorizonClient sdkClient;
		private readonly IHorizonLogger sdkLogger;
		private readonly ILoggerFactory loggerFactory;
		private readonly IEventAggregator eventAggregator;
		private readonly IGroupPolicies groupPolicies;
		private readonly ILogConfig logConfig;
		private readonly IPreference preference;
		private readonly ILogger logger;
		private readonly IStringLocalizer localizer;
		private readonly IRegistryService regService;

		/// <summary>
		/// Write-only; the handle is passed straight to the SDK client as its host window.
		/// </summary>
		public nint MainWindowHandle
		{
			set => sdkClient.HostWindowHandle = value;
		}

		/// <summary>
		/// Holds one logger per SDK log domain, created on the first message from that domain and
		/// reused for every later one.
		/// </summary>
		private readonly Dictionary<string, ILogger> loggers = new Dictionary<string, ILogger>();
		private readonly string docsDomain = "https://docs.renvivan.com";

		#region Constructor and Initialize.
		public ClientService(IApplication app,
		                     IHorizonClient sdkClient,
		                     IHorizonLogger sdkLogger,
		                     ILoggerFactory loggerFactory,
		                     IEventAggregator eventAggregator,
		                     IStringLocalizer localizer,
		                     IGroupPolicies groupPolicies,
		                     ILogConfig logConfig,
		                     IRegistryService regService)
		{
			this.app = app;
			this.sdkClient = sdkClient;
			this.sdkLogger = sdkLogger;
			this.loggerFactory = loggerFactory;
			this.eventAggregator = eventAggregator;
			this.groupPolicies = groupPolicies;
			this.logConfig = logConfig;
			this.preference = app.Preference;
			this.logger = app.GetLogger<ClientService>();
			this.localizer = localizer;
			this.regService = regService;
		}

		/// <summary>
		/// Writes each window-integration policy to the SDK only when it has a value, so unset
		/// policies keep the engine's own defaults; printer redirection is the one setting that is
		/// always written.
		/// </summary>
		private void SetCuiFeatureFlags()
		{
			#region Configuration policy settings.
				if (groupPolicies.EnableDamageOverlays.HasValue)
				{
					sdkClient.EnableDamageOverlays = groupPolicies.EnableDamageOverlays.Value;
				}
				if (groupPolicies.EnableMoveDrivenHostDrag.HasValue)
				{
					sdkClient.EnableMoveDrivenHostDrag = groupPolicies.EnableMoveDrivenHostDrag.Value;
				}
				if (groupPolicies.EnableTitlebarHostDrag.HasValue)
				{
					sdkClient.EnableTitlebarHostDrag = groupPolicies.EnableTitlebarHostDrag.Value;
				}
				if (groupPolicies.EnableOptimizedWindowResize.HasValue)
				{
					sdkClient.EnableOptimizedWindowResize = groupPolicies.EnableOptimizedWindowResize.Value;
				}
				if (groupPolicies.EnableNotificationAreaRedirection.HasValue)
				{
					sdkClient.EnableNotificationAreaRedirection = groupPolicies.EnableNotificationAreaRedirection.Value;
				}
				if (groupPolicies.EnableAeroPeek != null)
				{
					sdkClient.EnableAeroPeek = groupPolicies.EnableAeroPeek.Value;
				}
				if (groupPolicies.ForceFloatingLanguageBarOff.HasValue)
				{
					sdkClient.ForceFloatingLanguageBarOff = groupPolicies.ForceFloatingLanguageBarOff.Value;
				}
				if (groupPolicies.GHIMessagesOverMKSControl.HasValue)
				{
					sdkClient.GHIMessagesOverMKSControl = groupPolicies.GHIMessagesOverMKSControl.Value;
				}
				if (groupPolicies.AlwaysRespectTopMostWindowStyle.HasValue)
				{
					sdkClient.AlwaysRespectTopMostWindowStyle = groupPolicies.AlwaysRespectTopMostWindowStyle.Value;
				}
				if (groupPolicies.RefreshDesktopIcons.HasValue)
				{
					sdkClient.RefreshDesktopIcons = groupPolicies.RefreshDesktopIcons.Value;
				}
				if (groupPolicies.AllowConvertNormalWindowToMenu.HasValue)
				{
					sdkClient.AllowConvertNormalWindowToMenu = groupPolicies.AllowConvertNormalWindowToMenu.Value;
				}
				if (groupPolicies.EnableHighQualityTaskbarIcons.HasValue)
				{
					sdkClient.EnableHighQualityTaskbarIcons = groupPolicies.EnableHighQualityTaskbarIcons.Value;
				}
				// Enabled unless DisableVIP is set and true, so a null or false policy both give
				// true.
				sdkClient.PrinterRedirEnabled = !(groupPolicies.DisableVIP.HasValue && groupPolicies.DisableVIP.Value);
			#endregion Configuration policy settings.
		}

		/// <summary>
		/// Applies display and codec settings. Codec flags fall back to the user's preference when
		/// the policy is null, while latency, probing mode, cache size and close timeout are copied
		/// from policy as they stand.
		/// </summary>
		private void SetRmksProperties()
		{
			#region Configuration policy settings.
				if (groupPolicies.EventBasedScrollingEnabled.HasValue)
				{
					sdkClient.EventBasedScrollingEnabled = groupPolicies.EventBasedScrollingEnabled.Value;
				}
				if (groupPolicies.EnableSoftKeypad.HasValue)
				{
					sdkClient.EnableSoftKeypad = groupPolicies.EnableSoftKeypad.Value;
				}
				if (groupPolicies.EnableWindowOptimizations.HasValue)
				{
					// The SDK takes this setting as the text TRUE or FALSE rather than as a bool.
					sdkClient.EnableWindowOptimizations = groupPolicies.EnableWindowOptimizations.Value ? "TRUE" : "FALSE";
				}
				sdkClient.MouseMoveMaxLatencyMsec = groupPolicies.MouseMoveMaxLatencyMsec;
				// Comparing a nullable bool with false makes null count as allowed, so only an
				// explicit false turns these off.
				sdkClient.AllowSplitMKSWindow = !(groupPolicies.AllowSplitMKSWindow == false);
				sdkClient.EnableD3D11 = !(groupPolicies.EnableD3D11 == false);
			#endregion Configuration policy settings.

			#region Codec policy settings.
				// A non-null policy wins: with the policy null and the preference true the result
				// is true, while a policy of false gives false whatever the preference.
				sdkClient.AllowClientBlastCodec = groupPolicies.AllowClientBlastCodec ?? preference.BlastAllowBlastCodec;
				sdkClient.AllowClientH264 = groupPolicies.AllowClientH264 ?? preference.BlastAllowH264;
				sdkClient.AllowClientH264YUV444 = groupPolicies.AllowClientH264YUV444 ?? preference.BlastAllowH264YUV444;
				sdkClient.AllowClientHEVC = groupPolicies.AllowClientHEVC ?? preference.BlastAllowHEVC;
				sdkClient.AllowClientHEVCYUV444 = groupPolicies.AllowClientHEVCYUV444 ?? preference.BlastAllowHEVCYUV444;
				sdkClient.AllowClientHDR = groupPolicies.AllowClientHDR ?? preference.BlastAllowHDR;
				sdkClient.AllowClientAV1 = groupPolicies.AllowClientAV1 ?? preference.BlastAllowAV1;
				sdkClient.DecodeCapsProbingMode = groupPolicies.DecodeCapsProbingMode;
				sdkClient.DecoderImageCacheSize = groupPolicies.DecoderImageCacheSize;
				sdkClient.BlastAllowProxy = groupPolicies.BlastConnectThroughProxy ?? preference.BlastThroughProxy;
				sdkClient.BlastCloseTimeoutMsec = groupPolicies.BlastCloseTimeoutMsec;
			#endregion Codec policy settings.
		}

		/// <summary>
		/// Derives TLS versions, ciphers and certificate modes from policy. Later steps read back
		/// the TLS flags that earlier steps wrote, so the order below matters. It also relies on
		/// Initialize having set EnableFIPSMode first.
		/// </summary>
		private void SetSSLProperties()
		{
			if (groupPolicies.IgnoreRevocation.HasValue)
			{
				sdkClient.DisableOnlineRevocationCheck = groupPolicies.IgnoreRevocation.Value;
			}
			if (groupPolicies.StrictCertRevocationCheck.HasValue)
			{
				sdkClient.StrictCertRevocationCheck = groupPolicies.StrictCertRevocationCheck.Value;
			}

			// Stays empty unless the cipher-list policy gets parsed; the FIPS block uses an empty
			// value to decide whether to apply its default cipher string.
			string cipherList = "";
			// An explicit false disables both 1.1 and 1.2 and skips the cipher-list policy.
			// Otherwise a successful parse decides both versions, and a failed parse leaves them
			// as the SDK has them.
			if (groupPolicies.EnableTLSv11TLSv12 == false)
			{
				sdkClient.TLSv1_1Disabled = true;
				sdkClient.TLSv1_2Disabled = true;
			}
			else if (SSLCipherListExtension.ParseSSLCipherList(groupPolicies.SSLCipherList, out bool tlsV11Enabled, out bool tlsV12Enabled, out cipherList))
			{
				sdkClient.TLSv1_1Disabled = !tlsV11Enabled;
				sdkClient.TLSv1_2Disabled = !tlsV12Enabled;
				if (!string.IsNullOrEmpty(cipherList))
				{
					sdkClient.CipherString = cipherList;
				}
			}
			// When 1.1 is on but 1.2 is off, 1.3 stays off unless EnableTLSv13 is explicitly true,
			// since !null ?? true gives true. In every other case 1.3 is off only when the policy
			// is explicitly false. For example, 1.1 and 1.2 both on with no policy gives
			// TLSv1_3Disabled false.
			sdkClient.TLSv1_3Disabled = !(!sdkClient.TLSv1_1Disabled && sdkClient.TLSv1_2Disabled) ? groupPolicies.EnableTLSv13 == false : !groupPolicies.EnableTLSv13 ?? true;

			// TLS 1.3 suites are applied only when 1.3 ended up enabled.
			if (!sdkClient.TLSv1_3Disabled && !string.IsNullOrEmpty(groupPolicies.SSLCipherSuites))
			{
				sdkClient.CipherSuites = groupPolicies.SSLCipherSuites;
			}
			if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSignatureAlgorithms))
			{
				sdkClient.SSLSignatureAlgorithms = groupPolicies.SSLSignatureAlgorithms;
			}
			if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSupportedGroups))
			{
				sdkClient.SSLSupportedGroups = groupPolicies.SSLSupportedGroups;
			}
			// Policy overrides the user's preference here; FIPS mode below overrides both.
			CertificateVerifyMode userCertificateMode = groupPolicies.CertificateVerification ?? preference.CertificateVerification;
			if (sdkClient.EnableFIPSMode)
			{
				sdkClient.TLSv1_1Disabled = true;
				if (!sdkClient.TLSv1_2Disabled && string.IsNullOrWhiteSpace(cipherList))
				{
					sdkClient.CipherString = "!aNULL:ECDHE+AES";
				}
				sdkClient.TLSv1_3Disabled = !(groupPolicies.EnableTLSv13 ?? false);
				if (!sdkClient.TLSv1_3Disabled && string.IsNullOrWhiteSpace(groupPolicies.SSLCipherSuites))
				{
					sdkClient.CipherSuites = "TLS_AES_256_GCM_SHA384:TLS_AES_128_GCM_SHA256";
				}
				userCertificateMode = CertificateVerifyMode.NoSecurityDialogs;
			}
			else if (!sdkClient.TLSv1_1Disabled && !sdkClient.TLSv1_3Disabled && sdkClient.TLSv1_2Disabled)
			{
				// If there is no policy specified to disable TLSv1.2, it should be always enabled when TLSv1.1 is enabled as the server might not support TLSv1.3 yet.
				sdkClient.TLSv1_2Disabled = false;
				logger.LogWarning("TLSv1.2 is enabled for non-continuous version selection.");
			}

			sdkClient.CertificateMode = userCertificateMode.ToSdkCertificateMode();
			if (userCertificateMode != CertificateVerifyMode.NoSecurity)
			{
				ProtocolConnectionCertCheckMode protocolCertMode = this.preference.GetProtocolCertMode(this.groupPolicies);
				sdkClient.ProtocolCertificateMode = protocolCertMode.ToSdkProtocolCertMode();
			}
		}
		
		/// <summary>
		/// VerbeAll forces Trace level; otherwise the configured level is mapped. A null or
		/// non-positive MaxDebugLogs passes 0, because a null nullable compares false with 0. Each
		/// SDK message goes to its domain's cached logger with trailing whitespace, such as a
		/// newline, trimmed.
		/// </summary>
		public void SetupLogger()
		{
			sdkLogger.Init(logConfig.VerbeAll ? HorizonLogLevel.Trace : logConfig.LogLevel.ToSdkLogLevel(),
			               (logConfig.MaxDebugLogs > 0) ? logConfig.MaxDebugLogs.Value : 0,
			               (string domain, HorizonLogLevel level, string message) =>
			               {
				               if (!loggers.TryGetValue(domain, out var logger))
				               {
					               logger = this.loggerFactory.CreateLogger(domain);
					               loggers.Add(domain, logger);
				               }

				               logger.Log(level.ToLogLevel(), message.TrimEnd());
			               });
		}

		/// <summary>
		/// Returns false when the engine's Init fails, and in that case none of the settings after
		/// that call are applied. SetupLogger runs first, so SDK output during the rest of setup is
		/// already routed.
		/// </summary>
		public bool Initialize()
		{
			SetupLogger();

			// Must come before SetSSLProperties, which reads EnableFIPSMode back from the SDK
			// client.
			if (groupPolicies.EnableFIPSMode != null)
			{
				sdkClient.EnableFIPSMode = groupPolicies.EnableFIPSMode.Value;
			}
			if (groupPolicies.GlobalMaxDumpCount != null)
			{
				sdkClient.GlobalMaxDumpCount = groupPolicies.GlobalMaxDumpCount.Value;
			}
			if (groupPolicies.GlobalDumpType != null)
			{
				sdkClient.GlobalDumpType = groupPolicies.GlobalDumpType;
			}
			sdkClient.BENITServerConnectionMode = groupPolicies.BENITServerConnectionMode;
			sdkClient.BENITServerTcpConnectCount = groupPolicies.BENITTcpConnectCount;
			sdkClient.BENITServerUdpSendCount = groupPolicies.BENITUdpSendCount;
			sdkClient.TunnelProxyBypassList = groupPolicies.TunnelProxyBypassList;
			sdkClient.ProxyFailoverPingTimeoutSec = groupPolicies.ProxyFailoverPingTimeoutSec;
			sdkClient.IpProtocolUsage = groupPolicies.IpProtocolUsage;
			// A null policy list becomes an empty array, so the SDK never receives null here.
			sdkClient.ServersTrustedForCreds = groupPolicies.ServersTrustedForDelegation?.ToArray() ?? Array.Empty<string>();
			sdkClient.AllowDataSharing = groupPolicies.AllowDataSharing ?? preference.DataSharingAllowed;
			sdkClient.ClientInfoSkipMachineDNEnabled = groupPolicies.ClientInfoSkipMachineDN ?? false;
			sdkClient.EnforceECDH = groupPolicies.EnforceECDH ?? false;
			// Each feature counts as supported unless the policy marks it disabled.
			sdkClient.CodeDownloadSupported = !groupPolicies.IsFeatureDisabled(Features.CodeDownload);
			sdkClient.ComplianceCheckSupported = !groupPolicies.IsFeatureDisabled(Features.ComplianceCheck);
			sdkClient.CodeMonitor = !groupPolicies.IsFeatureDisabled(Features.CodeMonitor);
			sdkClient.FoldersSupported = !groupPolicies.IsFeatureDisabled(Features.Folders);
			// Left at the engine default when the policy has no value.
			if (groupPolicies.CanDisableAVBuffering.HasValue)
			{
				sdkClient.CanDisableAVBuffering = groupPolicies.CanDisableAVBuffering.Value;
			}
			// Only an explicit false disables the USB virtual channel.
			sdkClient.UsbVirtualChannelEnabled = !(groupPolicies.UsbVirtualChannelEnabled == false);
			var deniedMacs = groupPolicies.DeniedMacAddressList;
			// Null and empty entries are dropped, and a null list gives an empty array.
			sdkClient.DeniedMacAddressList = deniedMacs?.Where(s => !string.IsNullOrEmpty(s)).ToArray() ?? Array.Empty<string>();
			sdkClient.LocalizedMessageDomain = "horizon-client";
			// Message catalogues are looked up in a messages folder beside this assembly.
			sdkClient.LocalizedMessagePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
			                                              "messages");
			SetSSLProperties();
			SetRmksProperties();
			// The engine settings above are written before Init; everything below runs only once
			// the engine has started.
			if (!sdkClient.Init(app.LanguageName))
			{
				return false;
			}
			// Passes on to the application whether the partner API launched this client.
			app.SetParametricLaunchedByAPI(sdkClient.LaunchedByPartnerAPI);

			// Set desktop, app and default Windows 365 cloud PC icon.
			string assetsFolder = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Assets");
			sdkClient.DesktopIcon = Path.Combine(assetsFolder, "desktop.ico");
			sdkClient.Windows365DesktopIcon = Path.Combine(assetsFolder, "Windows365.ico");
			sdkClient.ApplicationIcon = Path.Combine(assetsFolder, "application.ico");

			// CUI SDK Flags,
			SetCuiFeatureFlags();

			sdkClient.VirtualChannelDLLs = groupPolicies.VirtualChannelDLLs;
			if (groupPolicies.NoTSCAddins != null)
			{
				sdkClient.NoTSCAddins = groupPolicies.NoTSCAddins.Value;
			}
			// Copied once here, so NoHorizonAddins must be set before Initialize to reach the SDK.
			sdkClient.NoHorizonAddins = NoHorizonAddins;

			// Partner app can request for client app to shutdown.
			sdkClient.PartnerAppShutDownClient.Handler += PartnerAppShutDownClientHandler;

			// Session Longevity
			sdkClient.LoginScreenLongevityEnabled = groupPolicies.LoginScreenLongevityEnabled;

			if (groupPolicies.AllowResolutionDpiSync != null)
			{
				sdkClient.AllowSyncResolutionDpiToServer = groupPolicies.AllowResolutionDpiSync.Value;
			}
			// Null policies give not-paused and a timeout of 0.
			sdkClient.ForceUnityPaused = groupPolicies.ForceUnityPaused ?? false;
			sdkClient.ForceUnityTimeout = groupPolicies.ForceUnityTimeout ?? 0;

			
			if (groupPolicies.RunCodeAsSystem != null)
			{
				sdkClient.RunCodeAsSystem = groupPolicies.RunCodeAsSystem.Value;
			}
			sdkClient.DisableWindowsHelloForBusinessCredentials = groupPolicies.DisableWindowsHelloForBusinessCredentials ?? false;
			// These two default to enabled when the policy is unset, unlike the credential setting
			// above, which defaults to false.
			sdkClient.EnableHomeSiteRedirection = groupPolicies.EnableHomeSiteRedirection ?? true;
			sdkClient.EnableExternalDeployment = groupPolicies.EnableExternalDeployment ?? true;

			return true;
		}

		public void Uninitialize()
		{
			// The client exits before the logger, so the logger is still initialized while the
			// client shuts down.
			sdkClient.Exit();
			sdkLogger.Exit();
		}
		#endregion Constructor and Initialize.

		#region Client custom properties.

		/// <summary>
		/// Formats the version followed by the build number in parentheses, so 8.0 and 1234 give
		/// "8.0 (1234)".
		/// </summary>
		public string ProductBuild => $"{sdkClient.ProductVersion} ({sdkClient.BuildNumber})";

		public string MarketVersion => sdkClient.MarketVersion;

		public string HelpURL
		{
			get
			{
				// The localized LanguageNameInHelpLink string picks the locale path segment: an
				// empty string adds none, and a value fr inserts /fr after the docs domain.
				string localePart = string.IsNullOrEmpty((string)localizer[@"LanguageNameInHelpLink"])
					                    ? string.Empty
					                    : $"/{localizer[@"LanguageNameInHelpLink"]}";
				return $"{docsDomain}{localePart}/bundle/HorizonClient-WindowsGuideVmulti/page/HorizonClientforWindowsGuide.html";
			}
		}

		public string CopyrightYears => sdkClient.CopyrightYears;

		/// <summary>
		/// Write-only; replaces the value Initialize derived from policy and preference.
		/// </summary>
		public bool AllowDataSharing
		{
			set => sdkClient.AllowDataSharing = value;
		}
		#endregion Client custom properties.

		#region Partner APIs.
		/// <summary>
		/// supressUI is only logged; every request publishes the same ShutdownEvent through the
		/// event aggregator for its subscribers to handle.
		/// </summary>
		private void PartnerAppShutDownClientHandler(bool supressUI)
		{
			logger.LogDebug(@"Received shutdown request from partner app with supressUI: {SupressUI}.", supressUI);
			eventAggregator.GetEvent<ShutdownEvent>().Publish();
		}

		public bool LaunchedByPartnerAPI => sdkClient.LaunchedByPartnerAPI;
		#endregion Partner APIs.

		public string Domain => sdkClient.Domain();

		public string HostName => sdkClient.HostName();

		public string IpAddress => sdkClient.IpAddress();

		public string MacAddress => sdkClient.MacAddress();

		public bool NoHorizonAddins { set; get; }

		public bool HardwareSupportsHEVC => sdkClient.HardwareSupportsHEVC;

		public bool HardwareSupportsHEVCYUV444 => sdkClient.HardwareSupportsHEVCYUV444;

		public bool HardwareSupportsHEVCHDR => sdkClient.HardwareSupportsHEVCHDR;

		public bool HardwareSupportsAV1 => sdkClient.HardwareSupportsAV1;

		/// <summary>
		/// These setters only convert the app's enums to the SDK's; unlike SetSSLProperties, they
		/// apply no policy or FIPS rules.
		/// </summary>
		public CertificateVerifyMode CertificateMode
		{
			set => sdkClient.CertificateMode = value.ToSdkCertificateMode();
		}

		public ProtocolConnectionCertCheckMode ProtocolCertificateMode
		{
			set => sdkClient.ProtocolCertificateMode = value.ToSdkProtocolCertMode();
		}

		public bool EnableFIPSMode => sdkClient.EnableFIPSMode;

		public HznProtectServiceStatus HznProtectServiceStatus => sdkClient.HznProtectServiceStatus.ToHznProtectServiceStatus();

		public bool HznProtectServiceEnabled
		{
			get => sdkClient.HznProtectServiceEnabled;
			set => sdkClient.HznProtectServiceEnabled = value;
		}

		public bool HznProtectMyselfProtected => sdkClient.HznProtectMyselfProtected;

		public bool HznProtectSupported => sdkClient.HznProtectSupported;

		public bool IsLocalIMEEnabledInEndPoint
		{
			get
			{
				// Reads the IME sync flag under the current user's Volatile Environment key for
				// this process's session; a missing or unreadable value counts as false.
				if (this.regService.GetKeyValue<bool>(RegistryHive.CurrentUser, @"Volatile Environment\" + Process.GetCurrentProcess().SessionId, RegistryView.Default, @"ViewClient_IME_Sync_Enabled", out bool isLocalIMEEnabled))
				{
					return isLocalIMEEnabled;
				}
				else
				{
					return false;
				}
			}
		}

		private void Log(string domain, HorizonLogLevel level, string message)
		{
			if (!loggers.TryGetValue(domain, out var logger))
			{
				logger = loggerFactory.CreateLogger(domain);
				loggers.Add(domain, logger);
			}

			logger.Log(level.ToLogLevel(), message.TrimEnd());
		}
	}
}
