/*
 * Copies group-policy and preference values onto the Horizon SDK client, then runs it, and routes
 * the SDK's log output into the application's loggers. Startup sets up logging first, then applies
 * general, SSL, remote-display and UI-feature settings in a fixed order, and finally returns the
 * result of the client's Run. For most settings a set group policy wins and the preference is the
 * fallback. Settings applied only on HasValue leave the client's own value alone when the policy
 * is unset. Shutdown raises a volatile flag that makes the log callback drop messages before the
 * client itself is shut down.
 */
using System.Collections.Concurrent;

using Horizon.Client.Contracts;
using Horizon.Client.Events;
using Horizon.Client.Extensions;
using Horizon.Client.Preferences;
using Horizon.Client.SDK;

using Microsoft.Extensions.Logging;

using Prism.Events;

namespace Horizon.Client.Models.Services
{

	public class ClientService : IClientService
	{
		private readonly IApplication application;
		private readonly IClientApplicationStartupMode startupMode;
		private readonly IHorizonClient client;
		private readonly ILoggerService loggerService;
		private readonly IEventAggregator eventAggregator;
		/// <summary>
		/// Holds one logger per SDK log domain, created on first use; GetOrAdd keeps the lookup and
		/// the insert consistent if the log callback runs concurrently.
		/// </summary>
		private readonly ConcurrentDictionary<string, ILogger> loggers = new();
		private readonly IGroupPolicies groupPolicies;
		private readonly IPreference preference;
		private readonly ILogger logger;
		/// <summary>
		/// Written by Shutdown and read inside the log callback; volatile so a callback on another
		/// thread sees the write without a lock.
		/// </summary>
		private volatile bool isShuttingDown;
		public ClientService(IApplication application, IClientApplicationStartupMode startupMode, IHorizonClient client, IEventAggregator eventAggregator, IGroupPolicies groupPolicies, IPreference preference, ILoggerService loggerService)
		{
			this.application = application;
			this.startupMode = startupMode;
			this.client = client;
			this.loggerService = loggerService;
			this.eventAggregator = eventAggregator;
			this.groupPolicies = groupPolicies;
			this.preference = preference;
			logger = loggerService.GetLogger<ClientService>();
		}

		/// <summary>
		/// Each policy here is applied only when set, so an unset policy keeps the client's current
		/// value. Printer redirection is the exception and is always assigned: it is the negation
		/// of the disable policy or, if that is unset, of the preference. For example, policy unset
		/// and preference true gives PrinterRedirEnabled false.
		/// </summary>
		private void SetCuiFeatureFlags()
		{
			if (groupPolicies.EnableDamageOverlays.HasValue)
				client.EnableDamageOverlays = groupPolicies.EnableDamageOverlays.Value;

			if (groupPolicies.EnableMoveDrivenHostDrag.HasValue)
				client.EnableMoveDrivenHostDrag = groupPolicies.EnableMoveDrivenHostDrag.Value;

			if (groupPolicies.EnableTitlebarHostDrag.HasValue)
				client.EnableTitlebarHostDrag = groupPolicies.EnableTitlebarHostDrag.Value;

			if (groupPolicies.EnableOptimizedWindowResize.HasValue)
				client.EnableOptimizedWindowResize = groupPolicies.EnableOptimizedWindowResize.Value;

			if (groupPolicies.EnableNotificationAreaRedirection.HasValue)
				client.EnableNotificationAreaRedirection = groupPolicies.EnableNotificationAreaRedirection.Value;

			if (groupPolicies.EnableAeroPeek.HasValue)
				client.EnableAeroPeek = groupPolicies.EnableAeroPeek.Value;

			if (groupPolicies.ForceFloatingLanguageBarOff.HasValue)
				client.ForceFloatingLanguageBarOff = groupPolicies.ForceFloatingLanguageBarOff.Value;

			if (groupPolicies.GHIMessagesOverMKSControl.HasValue)
				client.GHIMessagesOverMKSControl = groupPolicies.GHIMessagesOverMKSControl.Value;

			if (groupPolicies.AlwaysRespectTopMostWindowStyle.HasValue)
				client.AlwaysRespectTopMostWindowStyle = groupPolicies.AlwaysRespectTopMostWindowStyle.Value;

			if (groupPolicies.RefreshDesktopIcons.HasValue)
				client.RefreshDesktopIcons = groupPolicies.RefreshDesktopIcons.Value;

			if (groupPolicies.AllowConvertNormalWindowToMenu.HasValue)
				client.AllowConvertNormalWindowToMenu = groupPolicies.AllowConvertNormalWindowToMenu.Value;

			if (groupPolicies.EnableHighQualityTaskbarIcons.HasValue)
				client.EnableHighQualityTaskbarIcons = groupPolicies.EnableHighQualityTaskbarIcons.Value;

			client.PrinterRedirEnabled = !(groupPolicies.DisableClientPrinterRedir ?? preference.DisableClientPrinterRedir);
		}

		private void SetRmksProperties()
		{
			if (groupPolicies.EventBasedScrollingEnabled.HasValue)
				client.EventBasedScrollingEnabled = groupPolicies.EventBasedScrollingEnabled.Value;

			if (groupPolicies.EnableSoftKeypad.HasValue)
				client.EnableSoftKeypad = groupPolicies.EnableSoftKeypad.Value;

			// The client takes this flag as the strings TRUE or FALSE rather than as a bool.
			if (groupPolicies.EnableWindowOptimizations.HasValue)
				client.EnableWindowOptimizations = groupPolicies.EnableWindowOptimizations.Value ? "TRUE" : "FALSE";

			// The raw policy value may be unset; PreferenceDefaults resolves it, so the client
			// always receives a value here.
			client.MouseMoveMaxLatencyMsec = PreferenceDefaults.GetMouseMoveMaxLatency(groupPolicies.MouseMoveMaxLatencyMsec);

			// Only an explicit false policy disables split windows; an unset (null) policy counts
			// as allowed.
			client.AllowSplitMKSWindow = groupPolicies.AllowSplitMKSWindow != false;
			// Each codec flag uses the policy if set, otherwise the matching Blast preference.
			client.AllowClientBlastCodec = groupPolicies.AllowClientBlastCodec ?? preference.BlastAllowBlastCodec;
			client.AllowClientH264 = groupPolicies.AllowClientH264 ?? preference.BlastAllowH264;
			client.AllowClientH264YUV444 = groupPolicies.AllowClientH264YUV444 ?? preference.BlastAllowH264YUV444;
			client.AllowClientHEVC = groupPolicies.AllowClientHEVC ?? preference.BlastAllowHEVC;
			client.AllowClientHEVCYUV444 = groupPolicies.AllowClientHEVCYUV444 ?? preference.BlastAllowHEVCYUV444;
			client.AllowClientHDR = groupPolicies.AllowClientHDR ?? preference.BlastAllowHDR;
			client.AllowClientAV1 = groupPolicies.AllowClientAV1 ?? preference.BlastAllowAV1;
			client.DecodeCapsProbingMode = groupPolicies.DecodeCapsProbingMode ?? string.Empty;
			// An unset cache-size policy falls back to 256000.
			client.DecoderImageCacheSize = groupPolicies.DecoderImageCacheSize ?? 256000;
			client.BlastAllowProxy = groupPolicies.BlastConnectThroughProxy ?? preference.BlastThroughProxy;
			client.BlastCloseTimeoutMsec = PreferenceDefaults.GetBlastCloseTimeout(groupPolicies.BlastCloseTimeoutMsec);

		}

		private void SetSSLProperties()
		{
			// This is a three-level fallback: the IgnoreRevocation policy, then the startup mode's
			// SkipCrlRevocation, then the preference.
			client.DisableOnlineRevocationCheck = groupPolicies.IgnoreRevocation ?? startupMode.SkipCrlRevocation ?? preference.SkipCrlRevocation;

			if (groupPolicies.StrictCertRevocationCheck.HasValue)
				client.StrictCertRevocationCheck = groupPolicies.StrictCertRevocationCheck.Value;

			if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSignatureAlgorithms))
				client.SSLSignatureAlgorithms = groupPolicies.SSLSignatureAlgorithms;

			if (!string.IsNullOrWhiteSpace(groupPolicies.SSLSupportedGroups))
				client.SSLSupportedGroups = groupPolicies.SSLSupportedGroups;

			HorizonCertificateMode certificateMode = (groupPolicies.CertificateVerification ?? preference.CertificateVerification);
			// FIPS mode overrides any configured verification with OnlyTrusted. This depends on
			// Startup having assigned EnableFIPSMode before it calls this method.
			if (client.EnableFIPSMode)
				certificateMode = HorizonCertificateMode.OnlyTrusted;

			client.CertificateMode = certificateMode;

			// The protocol certificate mode is set only when certificates are verified at all;
			// with NotVerified the client keeps its current protocol mode.
			if (certificateMode != HorizonCertificateMode.NotVerified)
				client.ProtocolCertificateMode = preference.GetProtocolCertificateMode(groupPolicies);

			// The TLS range, cipher string and cipher suites are assigned only when the policy or
			// the preference supplies one; when both are null, the client's existing setting
			// stays.
			HorizonTlsVerRange? tlsVerRange = groupPolicies.TlsVerRange ?? preference.TlsVerRange;
			if (tlsVerRange != null)
				client.TlsVerRange = tlsVerRange.Value;

			string? cipherString = groupPolicies.CipherString ?? preference.CipherString;
			if (cipherString != null)
				client.CipherString = cipherString;

			string? cipherSuites = groupPolicies.CipherSuites ?? preference.CipherSuites;
			if (cipherSuites != null)
				client.CipherSuites = cipherSuites;
		}

		public void SetupLogger()
		{
			// VerbeAll forces verbose SDK logging regardless of the configured level.
			HorizonLogLevel logLevel = loggerService.VerbeAll ? HorizonLogLevel.Verb : loggerService.LogLevel.ToHorizonLogLevel();
			// Negative counts are passed to the SDK as 0.
			int maxDebugLogs = loggerService.MaxDebugLogs > 0 ? loggerService.MaxDebugLogs : 0;
			client.SetupLogger(logLevel, maxDebugLogs, (domain, level, message) =>
			{
				// Messages that arrive after Shutdown are dropped, so no logger is created or
				// written to during teardown.
				if (isShuttingDown)
					return;

				var handler = loggers.GetOrAdd(domain, d => loggerService.CreateLogger(d));
				// Trailing whitespace, such as line endings in SDK messages, is trimmed before
				// logging.
				handler.Log(level.ToLogLevel(), message.TrimEnd());
			});
		}

		/// <summary>
		/// Logging is set up before any other setting so the later assignments and Run can log.
		/// FIPS mode is set before SetSSLProperties because that method reads it. The return value
		/// is whatever client.Run reports.
		/// </summary>
		public bool Startup()
		{
			SetupLogger();

			if (groupPolicies.EnableFIPSMode.HasValue)
				client.EnableFIPSMode = groupPolicies.EnableFIPSMode.Value;

			if (groupPolicies.GlobalMaxDumpCount.HasValue)
				client.GlobalMaxDumpCount = groupPolicies.GlobalMaxDumpCount.Value;

			if (groupPolicies.GlobalDumpType != null)
				client.GlobalDumpType = groupPolicies.GlobalDumpType;

			client.BENITServerConnectionMode = groupPolicies.BENITServerConnectionMode ?? string.Empty;
			client.BENITServerTcpConnectCount = PreferenceDefaults.GetTcpCount(groupPolicies.BENITTcpConnectCount);
			client.BENITServerUdpSendCount = PreferenceDefaults.GetTcpCount(groupPolicies.BENITUdpSendCount);

			client.TunnelProxyBypassList = groupPolicies.TunnelProxyBypassList ?? string.Empty;
			client.ProxyFailoverPingTimeoutSec = groupPolicies.ProxyFailoverPingTimeoutSec;
			// IpProtocolUsage is assigned only when the policy or the preference yields a value;
			// otherwise the client keeps its own.
			if ((groupPolicies.IpProtocolUsage ?? preference.IpProtocolUsage) != null)
				client.IpProtocolUsage = groupPolicies.IpProtocolUsage ?? preference.IpProtocolUsage;

			// An unset list becomes an empty array, so the client never receives null here.
			client.ServersTrustedForCreds = groupPolicies.ServersTrustedForDelegation?.ToArray() ?? Array.Empty<string>();
			client.AllowDataSharing = groupPolicies.AllowDataSharing ?? preference.DataSharingAllowed;
			client.ClientInfoSkipMachineDNEnabled = groupPolicies.ClientInfoSkipMachineDN ?? false;
			client.EnforceECDH = groupPolicies.EnforceECDH ?? false;

			// Each feature counts as supported unless group policy disables it.
			client.CodeDownloadSupported = !groupPolicies.IsFeatureDisabled(Features.CodeDownload);
			client.ComplianceCheckSupported = !groupPolicies.IsFeatureDisabled(Features.ComplianceCheck);
			client.CodeMonitor = !groupPolicies.IsFeatureDisabled(Features.CodeMonitor);
			client.FoldersSupported = !groupPolicies.IsFeatureDisabled(Features.Folders);

			// As with USB below, only an explicit false policy disables this; null means enabled.
			client.CanDisableAVBuffering = groupPolicies.CanDisableAVBuffering == false ? false : true;
			client.UsbVirtualChannelEnabled = groupPolicies.UsbVirtualChannelEnabled != false;

			// Null or empty entries are removed from the denied MAC list before it is handed to
			// the client.
			client.DeniedMacAddressList = groupPolicies.DeniedMacAddressList?.Where(s => !string.IsNullOrEmpty(s)).ToArray() ?? Array.Empty<string>();

			client.LocalizedMessageDomain = "horizon-client";
			client.LocalizedMessagePath = Path.Combine(AppContext.BaseDirectory, "messages");

			SetSSLProperties();
			SetRmksProperties();

			// When the client reports a partner-API launch, the shared startup mode is switched to
			// the API parametric type.
			if (client.LaunchedByPartnerAPI)
				startupMode.ParametricType = ParametricType.API;

			string assetsDir = Path.Combine(AppContext.BaseDirectory, "Assets");

			client.DesktopIcon = Path.Combine(assetsDir, "desktop.svg");
			client.Windows365DesktopIcon = Path.Combine(assetsDir, "Windows365.ico");
			client.ApplicationIcon = Path.Combine(assetsDir, "application.ico");

			SetCuiFeatureFlags();


			client.VirtualChannelDLLs = groupPolicies.VirtualChannelDLLs;
			if (groupPolicies.NoTSCAddins.HasValue)
				client.NoTSCAddins = groupPolicies.NoTSCAddins.Value;

			// Each Startup call adds one subscription, which turns a partner shutdown request into
			// a ShutdownEvent.
			client.PartnerAppShutDownClient += PartnerAppShutDownClientHandler;
			client.LoginScreenLongevityEnabled = groupPolicies.LoginScreenLongevityEnabled;
			if (groupPolicies.AllowResolutionDpiSync.HasValue)
				client.AllowSyncResolutionDpiToServer = groupPolicies.AllowResolutionDpiSync.Value;

			bool forceUnityPaused = groupPolicies.ForceUnityPaused ?? false;
			// Logs both the resolved value and the raw policy, showing <not set> when the policy
			// is null.
			logger.For().Info("ForceUnityPaused policy = {0} (raw: {1}).", forceUnityPaused, groupPolicies.ForceUnityPaused?.ToString() ?? "<not set>");
			client.ForceUnityPaused = forceUnityPaused;
			client.ForceUnityTimeout = groupPolicies.ForceUnityTimeout ?? 0;

			if (groupPolicies.RunCodeAsSystem.HasValue)
				client.RunCodeAsSystem = groupPolicies.RunCodeAsSystem.Value;

			client.WindowsHelloForBusinessCredentialsDisabled = groupPolicies.DisableWindowsHelloForBusinessCredentials ?? false;

			client.EnableExternalDeployment = groupPolicies.EnableExternalDeployment ?? preference.AllowExternalDeployment;

			return client.Run(application);
		}

		public void Shutdown()
		{
			logger.For().Info("Shutting down client service...");
			// The flag is set before client.Shutdown so SDK log callbacks during shutdown are
			// ignored.
			isShuttingDown = true;
			client.Shutdown();
		}

		public string HelpURL { get; }

		/// <summary>
		/// PartnerAppShutDownClientHandler
		/// </summary>
		/// <param name="supressUI">Boolean required by action so we pass it along</param>
		private void PartnerAppShutDownClientHandler(bool supressUI)
		{
			logger.LogDebug("Received shutdown request from partner app with supressUI: {SupressUI}.", supressUI);
			// The shutdown is published as a Prism ShutdownEvent with no payload, for whichever
			// subscribers handle application shutdown.
			eventAggregator.GetEvent<ShutdownEvent>().Publish();
		}

		public bool LaunchedByPartnerAPI => client.LaunchedByPartnerAPI;

		public bool IsLocalIMEEnabledInEndPoint => false;
	}
}
